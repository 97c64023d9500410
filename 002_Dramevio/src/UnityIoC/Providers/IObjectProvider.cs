/*
 * A generic provider that returns a reference-type object, given a Container.
 */
using UnityEngine;
using UnityIoC.Finders;

namespace UnityIoC.Providers
{
    public interface IObjectProvider<T> where T : class
    {
        T GetObject(Container container);
    }
}
