/*
 * Copies the four colours set in the inspector into static properties when the singleton wakes, so
 * any code can read them through the class without holding the instance. The two public fields
 * stay per-instance.
 */
using Dramevio.Common;
using UnityEngine;

namespace Dramevio.UI
{
    public class GameUIColors : UnitySingleton<GameUIColors>
    {
        [SerializeField]
        private Color _earnedStarColor;

        [SerializeField]
        private Color _activeColor;

        [SerializeField]
        private Color _inactiveColor;

        [SerializeField]
        private Color _disableColor;
        
        public Color completeColor;
        public Color enableColor;

        public static Color EarnedStarColor { get; private set; }
        public static Color ActiveColor { get; private set; }
        public static Color InactiveColor { get; private set; }
        public static Color DisableColor { get; private set; }

        
        /// <summary>
        /// Until this runs, the static colours hold default(Color), which is transparent black.
        /// </summary>
        protected override void OnAwake()
        {
            EarnedStarColor = _earnedStarColor;
            ActiveColor = _activeColor;
            InactiveColor = _inactiveColor;
            DisableColor = _disableColor;
        }
    }
}
