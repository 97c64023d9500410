/*
 * Keeps a loading bar visible while any caller still needs it. Each Show raises a count and each
 * Hide lowers it. The root is switched on only when the count goes from 0 to 1, and switched off
 * only when it drops back to 0.
 */
namespace Dramevio.UI
{
    using UnityEngine;

    public class HotelLoadingBar : MonoBehaviour
    {
        /// <summary>
        /// This is the number of Show calls not yet matched by a Hide. For example, Show, Show,
        /// Hide leaves 1, so the bar stays up.
        /// </summary>
        private int refcount;
        [SerializeField]
        private GameObject _root;

        private void Start()
        {
            if (_root == null)
            {
                _root = gameObject;
            }
        }

        public void Show()
        {
            this.refcount++;

            // The count changes before the root check, so calls made while no root is set still
            // count.
            if (this.refcount == 1)
            {
                if (!_root) return;

                _root.SetActive(true);
            }
            else if (this.refcount < 1)
            {
                Debug.LogError("HotelLoadingBar:Show() - refcount < 1");
                this.refcount = 1;
            }
        }

        public void Hide()
        {
            this.refcount--;

            if (this.refcount == 0)
            {
                if (!_root) return;

                _root.SetActive(false);
            }
            else if (this.refcount < 0)
            {
                Debug.LogError("HotelLoadingBar:Hide() - refcount < 0");
                this.refcount = 0;
            }
        }
    }
}
