using System.Collections.Generic;

namespace Dramevio.Common.Resources
{
    /// <summary>
    /// Names the resources that must be loaded before the object is used.
    /// </summary>
    public interface IResourceDependent
    {
        List<string> GetResourceDependencies();
    }
}
