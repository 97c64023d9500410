/*
 * Shows a loading spinner under the same rule as the loading bar. Overlapping callers each call
 * Show and later Hide, and the spinner is only hidden after the last Hide.
 */
namespace Dramevio.UI
{
    using UnityEngine;

    public class HotelLoadingSpinner : MonoBehaviour
    {
        /// <summary>
        /// Outstanding Show calls. For example, two Shows and one Hide give 1, which keeps the
        /// spinner active.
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

            if (this.refcount == 1)
            {
                if (!_root) return;

                _root.SetActive(true);
            }
            else if (this.refcount < 1)
            {
                Debug.LogError("HotelLoadingSpinner:Show() - refcount < 1");
                this.refcount = 1;
            }
        }

        public void Hide()
        {
            // A Hide without a matching Show would take this below 0. The branch below logs that
            // and puts the count back to 0.
            this.refcount--;

            if (this.refcount == 0)
            {
                if (!_root) return;

                _root.SetActive(false);
            }
            else if (this.refcount < 0)
            {
                Debug.LogError("HotelLoadingSpinner:Hide() - refcount < 0");
                this.refcount = 0;
            }
        }
    }
}
