/*
 * Declares the callback signatures, lesson events and grade levels shared by lessons and their
 * minigames.
 */
namespace Dramevio.Hospitality.Lessons
{
    public delegate void SMinigameHandler(Minigame action);
    public delegate void SMinigameResultHandler(MinigameResultEventArgs e);
    public delegate void SMinigameProgressHandler(float progress);

    public enum LessonEvents
    {
        OnMinigameStarted,
        OnMinigameFinished,
    }

    /// <summary>
    /// Each grade is its own bit: shifting 1 left by 0 to 3 gives 1, 2, 4 and 8, and None is 0.
    /// </summary>
    public enum GradeLevels
    {
        None = 0 << 0,
        Bad = 1 << 0,
        Normal = 1 << 1,
        Good = 1 << 2,
        Perfect = 1 << 3
    }
}
