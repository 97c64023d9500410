// Stand-in for Unity's AndroidJavaProxy: a C# object that implements a Java interface for Java callbacks. There
// is no Java here, so nothing ever calls it back.
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}
