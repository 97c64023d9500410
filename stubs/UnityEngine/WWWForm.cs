// Stand-in for Unity's WWWForm: the fields in the order they were added. The HTTP replacement (stubs/BestHTTP)
// sends them as application/x-www-form-urlencoded, UTF-8.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
