// Stand-in for Unity's AudioListener: the component where sound is heard. Nothing is heard here.
namespace UnityEngine
{
    public partial class AudioListener : Behaviour
    {
    }
}
