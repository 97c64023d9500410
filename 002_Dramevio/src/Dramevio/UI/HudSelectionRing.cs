/*
 * Fills a radial sprite each time the object is enabled. The fill resets to 0, then a coroutine
 * adds 0.05 every 0.025 seconds until it reaches 1, which takes about half a second. Disabling the
 * object hides the sprite.
 */
namespace Dramevio.UI
{
    using System.Collections;
    using UnityEngine;

    public class HudSelectionRing : MonoBehaviour
    {
        private UISprite _ringSprite;

        private void Awake()
        {
            if (_ringSprite == null)
            {
                _ringSprite = this.GetComponent<UISprite>();
                _ringSprite.fillAmount = 0f;
            }
        }

        private void OnEnable()
        {
            _ringSprite.fillAmount = 0f;
            _ringSprite.enabled = true;

            // The coroutine runs on the shared CoroutinesManager, not on this component. It relies
            // on Awake having already cached the sprite.
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(FillRing());
        }
        private IEnumerator FillRing()
        {
            while (_ringSprite.fillAmount < 1f)
            {
                _ringSprite.fillAmount += 0.05f;
                yield return new WaitForSeconds(0.025f);
            }
        }

        private void OnDisable()
        {
            _ringSprite.enabled = false;
        }
    }
}
