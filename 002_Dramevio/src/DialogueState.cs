/// <summary>
/// What the dialogue panel is doing: the actor speaks, the learner listens, speaks, chooses or plays back.
/// </summary>
public enum DialogueState
{
    Idle,
    Listen,
    Speak,
    ChooseAction,
    Playback
}
