namespace Dramevio.Hospitality.Lessons
{
    /// <summary>
    /// Game-wide events sent through GameEvent.GameEventHandler.
    /// </summary>
    public enum GameEvents
    {
        OnReportingSupervisor
    }
}
