/*
 * Drives a lobby button's look. SetActive shows or hides a filled highlight sprite, plays its
 * TweenScale through the shared SystemUIScene.Tweener, and recolors the listed widgets with the
 * active or inactive color. SetClicked briefly shows the highlight for one tween's duration and
 * then hides it again. Awake must run first so the tween is cached.
 */
namespace Dramevio.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class LobbyUIButton : MonoBehaviour
    {
        [SerializeField]
        private List<UIWidget> _affectedWidgets;
        [SerializeField]
        private UISprite _filledSprite;
        /// <summary>
        /// This is cached in Awake from the filled sprite. It stays null when there is no sprite or
        /// the sprite has no TweenScale, and then the tween steps are skipped.
        /// </summary>
        private TweenScale _tweenScale;

        private void Awake()
        {
            if (this._filledSprite != null)
            {
                this._tweenScale = this._filledSprite.GetComponent<TweenScale>();
            }
        }

        public void SetActive(bool state)
        {
            if (this._filledSprite != null)
            {
                this._filledSprite.gameObject.SetActive(state);
                if (this._tweenScale != null)
                {
                    // The tweener is one shared object, so its target must be set again on every
                    // call before Play.
                    SystemUIScene.Tweener.tweenTarget = this._tweenScale.gameObject;
                    SystemUIScene.Tweener.Play(state);
                }
            }
            if (this._affectedWidgets != null)
            {
                foreach (UIWidget defined in this._affectedWidgets)
                {
                    defined.color = !state ? GameUIColors.InactiveColor : GameUIColors.ActiveColor;
                }
            }
        }

        public void SetClicked()
        {
            // The coroutine runs on the shared CoroutinesManager rather than on this component.
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(this.CCliked());
        }

        private IEnumerator CCliked()
        {
            if (this._filledSprite != null)
            {
                this._filledSprite.gameObject.SetActive(true);
                if (this._tweenScale != null)
                {
                    SystemUIScene.Tweener.tweenTarget = this._tweenScale.gameObject;
                    SystemUIScene.Tweener.Play(true);
                    // This waits out the tween's duration so the highlight stays visible until the
                    // tween ends. Without a TweenScale, the sprite is shown and hidden in the same
                    // frame.
                    yield return new WaitForSeconds(this._tweenScale.duration);
                }
                this._filledSprite.gameObject.SetActive(false);
            }
        }
    }
}
