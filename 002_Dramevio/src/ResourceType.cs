/// <summary>
/// Kind of a resource in the manifest, taken from the extension of its file.
/// </summary>
public enum ResourceType
{
    Unsupported,
    Object,
    Audio,
    Texture,
    Text,
    Video
}
