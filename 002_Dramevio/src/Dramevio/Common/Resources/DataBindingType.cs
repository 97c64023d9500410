namespace Dramevio.Common.Resources
{
    /// <summary>
    /// Direction in which a scene data binding copies its property value.
    /// </summary>
    public enum DataBindingType
    {
        OneWayToTarget,
        OneWayToSource,
        TwoWay
    }
}
