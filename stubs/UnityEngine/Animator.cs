// Stand-in for Unity's Animator: there is no animation here, so playing a state changes nothing.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }
    }
}
