/// <summary>
/// The buttons of the in-game HUD.
/// </summary>
public enum HudButton
{
    Report,
    Gloves,
    FaceMask,
    Video,
    Mentor
}
