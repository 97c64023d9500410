/*
 * Moves state to and from a data type T, which must have a parameterless constructor.
 */
namespace VideoPlayer
{
    public interface ISerializable<T> where T : new()
    {
        T GetSerialized();

        void SetSerialized(T data);
    }
}
