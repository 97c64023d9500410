/*
 * Keeps a pointer over a moving target by handing the work to a follow component, which it finds
 * or adds on first use. The target and camera properties write straight through to that component.
 * Show and Hide switch the component along with the object, so it stops following while hidden.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class Pointer3DWidget : MonoBehaviour
    {
        UIFollowTarget _uiFollow;
        /// <summary>
        /// Looks the component up, adds one only if none is attached, and caches it, so any
        /// property can be set before Show.
        /// </summary>
        UIFollowTarget UIFollow {
            get {
                if (!_uiFollow) {
                    _uiFollow = GetComponent<UIFollowTarget> ();
                }
                if (!_uiFollow) {
                    _uiFollow = this.gameObject.AddComponent<UIFollowTarget> ();
                }
                return _uiFollow;
            }
        }

        public Transform Target {
            set {
                UIFollow.target = value;
            }
            get {
                return UIFollow.target;
            }
        }

        public Camera UICamera {
            set {
                UIFollow.uiCamera = value;
            }
            get {
                return UIFollow.uiCamera;
            }
        }

        public Camera GameCamera {
            set {
                UIFollow.gameCamera = value;
            }
            get {
                return UIFollow.gameCamera;
            }
        }

        public void Show(Transform target)
        {
            UIFollow.enabled = true;
            Target = target;
            NGUITools.SetActive(this.gameObject, true);
        }

        public void Hide()
        {
            UIFollow.enabled = false;
            NGUITools.SetActive(this.gameObject, false);
        }
    }
}
