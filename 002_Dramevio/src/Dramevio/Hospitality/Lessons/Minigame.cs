/*
 * Enumerates a minigame's two modes and the states it moves between.
 */
namespace Dramevio.Hospitality.Lessons
{
    public enum MinigameMode
    {
        Training,
        Practice
    }

    public enum MinigameState
    {
        Deactivated,
        Running,
        Sleeping,
        Focused
    }
}
