/*
 * Shows a purchase dialog that lists one selectable button per licence. Setup must run first to
 * build the buttons from a licence list and size the background. Show then preselects a button,
 * stores the callbacks and reveals the root. Selecting a button records its licence in
 * CurrentLicence, and each footer button runs its stored callback before Hide clears that licence
 * and the active flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class IAPWidget : Widget
    {
        /// <summary>
        /// Base height of the background in pixels, before each licence adds 100.
        /// </summary>
        private const int _BACKGROUND_HEIGHT = 225;
        private List<PurchaseSelectionButton> _buttons = new List<PurchaseSelectionButton>();

        [SerializeField] private GameObject _widgetRoot = null;
        [SerializeField] private GameObject _purchaseButton = null;
        [SerializeField] private UISprite _backgroundSprite = null;
        [SerializeField] private UILabel _packageNameLabel = null;
        [SerializeField] private UIGrid _purchaseSelectionGrid = null;
        [SerializeField] private GameObject _purchaseButtonPrefab = null;

        private Action _purchaseAction;
        private Action _cancelAction;

        public LicenceInfo CurrentLicence {get;set;}

        public bool IsActive {get;set;}

        /// <summary>
        /// IsActive is set before the setup check, so it stays true even when the call warns and
        /// returns without showing anything. Only the first button whose licence is available is
        /// marked to start active. If no licence is available, the purchase button is hidden and
        /// only cancel remains.
        /// </summary>
        public void Show(string packageName, Action purchaseAction, Action cancelAction = null)
        {
            IsActive = true;
            if (_buttons.Count < 1)
            {
                Debug.LogWarning("You need to setup purchase widget before show it");
                return;
            }

            var haveBuyableOption = false;
            foreach (var button in _buttons)
            {
                if (button.LicInfo != null && button.LicInfo.isAvailable)
                {
                    button.GetComponent<UIToggle>().startsActive = true;
                    haveBuyableOption = true;
                    break;
                }
            }
            _purchaseButton.SetActive(haveBuyableOption);

            _purchaseAction = purchaseAction;
            _cancelAction = cancelAction;
            _packageNameLabel.text = packageName;
            // The coroutine runs on the shared CoroutinesManager instance, not on this component.
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(RepositionGrid());
            NGUITools.SetActive(_widgetRoot, true);
        }

        IEnumerator RepositionGrid()
        {
            // Asks the grid to reposition now and again at the end of the frame, so the layout is
            // requested twice around the frame in which the widget is shown.
            _purchaseSelectionGrid.repositionNow = true;
            yield return new WaitForEndOfFrame();
            _purchaseSelectionGrid.repositionNow = true;
        }

        public override void Hide()
        {
            CurrentLicence = null;
            IsActive = false;
            NGUITools.SetActive(_widgetRoot, false);
        }

        public void Setup(List<LicenceInfo> licenceList)
        {
            // Rebuilding replaces any earlier buttons, so calling Setup twice does not duplicate
            // entries.
            Clear();

            foreach (var licenceInfo in licenceList)
            {
                var obj = NGUITools.AddChild(_purchaseSelectionGrid.gameObject, _purchaseButtonPrefab);
                var button = obj.GetComponent<PurchaseSelectionButton>();

                button.LicInfo = licenceInfo;
                button.Duration = licenceInfo.duration;
                button.Price = licenceInfo.price;
                button.OnPurchaseSelectionChanged += PurchaseButton_OnSelectionChanged;

                _buttons.Add(button);
            }

            // For example, three licences give 225 + 300 = 525 pixels.
            _backgroundSprite.height = _BACKGROUND_HEIGHT + 100 * licenceList.Count;
            _purchaseSelectionGrid.repositionNow = true;
        }

        void PurchaseButton_OnSelectionChanged (PurchaseSelectionButton button)
        {
            CurrentLicence = button.LicInfo;
        }

        void Clear()
        {
            foreach (var button in _buttons)
            {
                button.OnPurchaseSelectionChanged -= PurchaseButton_OnSelectionChanged;
            }

            foreach (var button in _buttons)
            {
                Destroy(button.gameObject);
            }
            _buttons.Clear();
        }

        /// <summary>
        /// The callback runs before Hide, so it can still read CurrentLicence; Hide sets it to null
        /// afterwards.
        /// </summary>
        public void PurchaseBtnClick()
        {
            if (_purchaseAction != null)
            {
                _purchaseAction();
            }
            Hide();
        }

        public void CancelBtnClick()
        {
            if (_cancelAction != null)
            {
                _cancelAction();
            }
            Hide();
        }
    }
}
