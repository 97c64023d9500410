// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass). There is no Java here: objects are
// made without error and every call or field read answers the type's default (null for objects and strings).
// One class is answered: the speech encoder cn.thinkit.libtmfe.Wrapper, whose Encode(in, out) copies the WAV file
// as it is (the speech-server stand-in reads WAV).
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (_className == "cn.thinkit.libtmfe.Wrapper" && methodName == "Encode")
            {
                File.Copy((string)args[0], (string)args[1], true);
                return (T)(object)true;
            }
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
