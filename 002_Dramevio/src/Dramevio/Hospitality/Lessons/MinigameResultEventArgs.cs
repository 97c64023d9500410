using System;

namespace Dramevio.Hospitality.Lessons
{
    public class MinigameResultEventArgs : EventArgs
    {
        public MinigameResultEventArgs(Minigame minigame)
        {
            Minigame = minigame;
        }

        /// <summary>
        /// The minigame that stopped; its Score holds the result.
        /// </summary>
        public Minigame Minigame { get; private set; }
    }
}
