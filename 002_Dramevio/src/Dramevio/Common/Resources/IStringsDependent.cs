using System.Collections.Generic;

namespace Dramevio.Common.Resources
{
    /// <summary>
    /// Names the string dictionaries that must be loaded before the object is used.
    /// </summary>
    public interface IStringsDependent
    {
        List<string> GetStringsDependencies { get; }
    }
}
