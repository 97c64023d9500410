using System;
using System.Collections.Generic;

namespace Dramevio.Hospitality.Lessons.Model
{
    /// <summary>
    /// What a lesson needs loaded before it starts: string dictionaries, localized resources and
    /// other resources, each by key.
    /// </summary>
    [Serializable]
    public class ResourcesDependencyModel
    {
        public List<string> localizedStrings = new List<string>();
        public List<string> localizedResources = new List<string>();
        public List<string> runtimeResources = new List<string>();
    }
}
