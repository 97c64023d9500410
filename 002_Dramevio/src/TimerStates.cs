/// <summary>
/// Timer state: a new timer is Stoped until started.
/// </summary>
public enum TimerStates
{
    Stoped,
    Started,
    Paused
}
