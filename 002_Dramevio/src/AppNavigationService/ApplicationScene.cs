using System.Collections;
using UnityEngine;

namespace AppNavigationService
{
    /// <summary>
    /// Base of every scene the navigation service loads. The service sets the Context and runs
    /// OnStart, then OnNavigatedTo; OnNavigatedFrom runs before the scene is left. A scene that
    /// Unity opened first hands itself to the service when it starts.
    /// </summary>
    public class ApplicationScene : MonoBehaviour
    {
        public NavigationContext Context { get; internal set; }

        public virtual IEnumerator OnStart()
        {
            yield break;
        }

        public virtual IEnumerator OnNavigatedTo(NavigationContext context)
        {
            yield break;
        }

        public virtual IEnumerator OnNavigatedFrom(NavigationContext context)
        {
            yield break;
        }

        /// <summary>
        /// Goes back when the way back is open; the root scenes override it.
        /// </summary>
        public virtual void OnBackKeyPress()
        {
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
        }

        private void Start()
        {
            if (!NavigationService.Instance.Handles(this))
            {
                NavigationService.Instance.StartWith(this);
            }
        }
    }
}
