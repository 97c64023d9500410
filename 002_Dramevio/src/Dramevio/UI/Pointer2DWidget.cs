/*
 * Places a pointer once at a world position plus offset with a z rotation; it does not follow the
 * transform afterwards.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class Pointer2DWidget : MonoBehaviour
    {
        public void Show(Transform trans, Vector3 offset, float angle)
        {
            NGUITools.SetActive(this.gameObject, true);
            this.gameObject.transform.position = trans.position + offset;
            this.gameObject.transform.eulerAngles = new Vector3(0, 0, angle);
        }

        public void Hide()
        {
            NGUITools.SetActive(this.gameObject, false);
        }
    }
}
