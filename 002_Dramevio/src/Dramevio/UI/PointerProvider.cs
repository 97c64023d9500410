/*
 * A single shared provider that lazily creates one 2D pointer and one 3D pointer under a root
 * object and reuses them for every later show. The 3D pointer gets the UI camera and the main
 * camera at creation, so it can follow targets from the first Show. Create2D and Create3D make a
 * new instance on every call and do not store it.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class PointerProvider : UnitySingleton<PointerProvider>
    {
        public GameObject prefab2D;
        public GameObject prefab3D;

        public GameObject root;

        private Pointer2DWidget _pointer2D;
        private Pointer3DWidget _pointer3D;

        public Pointer2DWidget Create2D()
        {
            GameObject go = NGUITools.AddChild(root, prefab2D);
            Pointer2DWidget widget = go.GetComponent<Pointer2DWidget>();
            return widget;
        }

        public Pointer3DWidget Create3D()
        {
            GameObject go = NGUITools.AddChild(root, prefab3D);
            Pointer3DWidget widget = go.GetComponent<Pointer3DWidget>();

            widget.UICamera = UnitySingleton<HKGameUIManager>.Instance.UICamera.GetComponent<Camera> ();
            widget.GameCamera = Camera.main;
            return widget;
        }

        public void ShowIn2D(Transform target, Vector3 offset, float angle)
        {
            if (_pointer2D == null)
            {
                _pointer2D = Create2D();
            }

            _pointer2D.Show(target, offset, angle);
        }

        public void ShowIn3D(Transform target)
        {
            if (_pointer3D == null)
            {
                _pointer3D = Create3D();
            }

            _pointer3D.Show(target);
        }

        /// <summary>
        /// Needs ShowIn2D to have run first; until then the field is null.
        /// </summary>
        public void HideIn2D()
        {
            _pointer2D.Hide();
        }

        public void HideIn3D()
        {
            // Needs ShowIn3D to have run first, for the same reason.
            _pointer3D.Hide();
        }
    }
}
