namespace UnityIoC
{
    /// <summary>
    /// The container that providers resolve against; the interfaces only pass it along.
    /// </summary>
    public class Container
    {
    }
}
