/*
 * Declares a callback for objects once they are injected, and an internal untyped wrapper that
 * gets its object through a Container.
 */
using UnityEngine;
using UnityIoC.Finders;
using UnityIoC.Providers;

namespace UnityIoC
{
    public interface IDependent
    {
        void OnInjected();
    }

    internal interface IProviderWrapper
    {
        object GetObject(Container container);
    }
}
