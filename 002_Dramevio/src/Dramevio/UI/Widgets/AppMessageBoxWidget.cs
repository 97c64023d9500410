/*
 * A modal message box with an OK button and an optional cancel button. The Show overloads fill the
 * labels, store the callbacks and toggle the cancel button's holder, then the base Show pauses the
 * boost loader if it was running. Each button click runs its stored callback and then Hide, which
 * clears both callbacks and resumes the loader. CShow coroutines wrap the callbacks so they clear
 * Active, then yield each frame until Active is false. CreateWidget gets an instance from the
 * scene's controller.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class AppMessageBoxWidget : Widget
    {
        [SerializeField]
        private UIGrid _btnGrid;

        [SerializeField]
        private UILabel _ttlTextLabel;

        [SerializeField]
        private UILabel _okTextLabel;

        [SerializeField]
        private UILabel _cnlTextLabel;

        /// <summary>
        /// Set only when this Show turned the loader off, so Hide never resumes a loader that was
        /// already stopped.
        /// </summary>
        private bool _needToRestoreLoader;

        private Action _okClick;
        private Action _cnlClick;

        public bool Active { get; private set; }

        public string TtlText
        {
            get { return _ttlTextLabel.text; }
            set { _ttlTextLabel.text = value; }
        }
        public string OkText
        {
            get { return _okTextLabel.text; }
            set { _okTextLabel.text = value; }
        }
        public string CnlText
        {
            get { return _cnlTextLabel.text; }
            set { _cnlTextLabel.text = value; }
        }

        public override void Show()
        {
            Active = true;
            _needToRestoreLoader = false;
            if (SystemUIScene.BoostLoader.enabled)
            {
                SystemUIScene.Instance.SetBoostLoaderActive(false);
                _needToRestoreLoader = true;
            }
            // Forces the grid to lay out again, since the cancel button may just have been shown
            // or hidden.
            _btnGrid.repositionNow = true;
            base.Show();
        }

        public void Show(string titleText, string okBtnText, Action okCallback = null)
        {
            TtlText = titleText;
            OkText = okBtnText;
            _okClick = okCallback;
            // Hides the object two levels above the cancel label, which takes the cancel button
            // out of the grid.
            NGUITools.SetActive(_cnlTextLabel.transform.parent.parent.gameObject, false);
            Show();
        }

        public void Show(string titleText, string okBtnText, Action okCallback, string canelBtnText, Action canelCallback = null)
        {
            TtlText = titleText;
            OkText = okBtnText;
            _okClick = okCallback;

            CnlText = canelBtnText;
            _cnlClick = canelCallback;
            NGUITools.SetActive(_cnlTextLabel.transform.parent.parent.gameObject, true);

            Show();
        }

        public IEnumerator CShow(string titleText, string okBtnText, Action okCallback = null)
        {
            Show(titleText, okBtnText, () =>
                                            {
                                                Active = false;
                                                if (okCallback != null)
                                                {
                                                    okCallback();
                                                }
                                            });
            // Hide also clears Active, so this wait ends however the box closes, not only through
            // the callback.
            while (Active)
            {
                yield return null;
            }
        }

        public IEnumerator CShow(string titleText, string okBtnText, Action okCallback, string canelBtnText, Action canelCallback = null)
        {
            Show(titleText, okBtnText, () =>
                                            {
                                                Active = false;
                                                if (okCallback != null)
                                                {
                                                    okCallback();
                                                }
                                            },
                                       canelBtnText, () =>
                                                        {
                                                            Active = false;
                                                            if (canelCallback != null)
                                                            {
                                                                canelCallback();
                                                            }
                                                        });
            while (Active)
            {
                yield return null;
            }
        }

        public static AppMessageBoxWidget CreateWidget()
        {
            AppMessageBoxWidgetController wc = FindObjectOfType<AppMessageBoxWidgetController>(); 
            // The as cast yields null when the controller's widget is not this type.
            AppMessageBoxWidget w = wc.CreateWidget() as AppMessageBoxWidget;

            return w;
        }

        public void OkBtnClick()
        {
            if (_okClick != null)
            {
                _okClick();
            }
            Hide();
        }

        public void CancelBtnClick()
        {
            if (_cnlClick != null)
            {
                _cnlClick();
            }
            else if (_okClick != null && !_cnlTextLabel.transform.parent.parent.gameObject.activeInHierarchy)
            {
                _okClick();
            }
            Hide();
        }

        public override void Hide()
        {
            Active = false;
            if (_needToRestoreLoader)
            {
                SystemUIScene.Instance.SetBoostLoaderActive(true);
            }
            // The one-button Show never resets the cancel callback, so clearing both here keeps a
            // stale callback from an earlier two-button Show from firing.
            _okClick = null;
            _cnlClick = null;
            base.Hide();
        }
    }
}
