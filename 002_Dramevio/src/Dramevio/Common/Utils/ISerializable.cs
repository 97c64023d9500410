namespace Dramevio.Common.Utils
{
    /// <summary>
    /// An object that can be written to a string and read back from it.
    /// </summary>
    public interface ISerializable
    {
        string GetSerialized();
        void SetSerialized(string serialized);
    }
}
