/*
 * Abstract base whose subclasses report a resource dependency and convert their value to and from
 * a string.
 */
using Dramevio.Common.Utils;

namespace Dramevio.GameEntity.Core
{
    public abstract class DataVar : ISerializable
    {
        public abstract string GetResourceDependency();
        public abstract string GetSerialized();
        public abstract void SetSerialized(string serialized);
    }
}
