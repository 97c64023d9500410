/*
 * Presents a pop-up list of action buttons and reports which one the player picks.
 * ActionChooseDragArea turns NGUI drag messages into events that carry the pointer's screen
 * position, and ActionChooseWidget passes them on while it is shown. Buttons are added with
 * AddActionButton before Show, which sizes the background from the button count, subscribes to the
 * drag area and cancel button, and plays the shared scene tweener forward. A button click comes
 * out through OnActionClick with the button's id, or -1 for cancel. Hide drops those subscriptions
 * at once, plays the tweener back, and destroys the buttons once the tween's duration has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI.Widgets {
    /// <summary>
    /// Рабочая область действимя
    /// </summary>
    public class ActionChooseDragArea : MonoBehaviour {
        public event ActionChooseWidget.DragEvent OnAreaDragStart;
        public event ActionChooseWidget.DragEvent OnAreaDrag;

        private void OnDragStart () {
            if (OnAreaDragStart != null) {
                OnAreaDragStart (UICamera.lastEventPosition);
            }
        }

        /// <summary>
        /// The delta argument is ignored; listeners get the absolute last event position, not the
        /// movement.
        /// </summary>
        private void OnDrag (Vector2 delta) {
            if (OnAreaDrag != null) {
                OnAreaDrag (UICamera.lastEventPosition);
            }
        }
    }

    public class ActionChooseWidget : Widget {
        private const int _BUTTON_HEIGHT = 160;
        private const int _BACKGROUND_MARGE = 4;

        /// <summary>
        /// Событие нажатия на дейстаие
        /// </summary>
        /// <param name="actionId">Номер действия. -1 - нажата "Отмеа"</param>
        public delegate void ActionClick (int actionId);

        public event ActionClick OnActionClick;

        /// <summary>
        /// Событие начала перетаскивания
        /// </summary>
        /// <param name="delta">Позиция начала перетаскивания в пиксельных координатах</param>
        public delegate void DragEvent (Vector2 delta);

        /// <summary>
        /// Both drag events pass a screen position, even though the DragEvent parameter is named
        /// delta.
        /// </summary>
        public event DragEvent OnDragStart;
        public event DragEvent OnDrag;

        [SerializeField]
        private UISprite
            _backgroundSprite;

        [SerializeField]
        private UISprite
            _indicatorSprite;

        [SerializeField]
        private UIGrid
            _actionButtonsGrid;

        [SerializeField]
        private ActionChooseDragArea
            _dragArea;

        [SerializeField]
        private GameObject
            _actionButtonPrefab;

        [SerializeField]
        private ActionChooseButton
            _cancelButton;

        /// <summary>
        /// Copied into each button as it is created, so it must be set before AddActionButton is
        /// called.
        /// </summary>
        public UIAtlas Atlas { get; set; }

        private List<ActionChooseButton> _actionButtons = new List<ActionChooseButton> ();

        public void AddActionButton (int id, string spriteName, string text) {
            var newButton = NGUITools.AddChild (_actionButtonsGrid.gameObject, _actionButtonPrefab);
            var newButtonBehavior = newButton.GetComponent<ActionChooseButton> ();

            newButtonBehavior.Id = id;
            newButtonBehavior.Atlas = Atlas;
            newButtonBehavior.IconSpriteName = spriteName;
            newButtonBehavior.Text = text;
            newButtonBehavior.OnButtonClick += ActionButton_OnOnButtonClick;

            _actionButtons.Add (newButtonBehavior);
        }

        public void Show (bool withDrag = false) {
            // These handlers are removed only in Hide, so a second Show without a Hide between
            // would raise each drag and cancel event twice.
            _dragArea.OnAreaDragStart += DragArea_OnDragStart;
            _dragArea.OnAreaDrag += DragArea_OnDrag;
            _dragArea.gameObject.SetActive (withDrag);
            _indicatorSprite.enabled = withDrag;

            // Height is the grid's child count times 160 plus 4; for example, three buttons give 3
            // * 160 + 4 = 484 pixels.
            _backgroundSprite.height = _actionButtonsGrid.transform.childCount * _BUTTON_HEIGHT + _BACKGROUND_MARGE;
            _actionButtonsGrid.repositionNow = true;

            // The tweener is shared across the scene, so it is pointed at this widget again before
            // every play.
            SystemUIScene.Tweener.tweenTarget = this.gameObject;
            SystemUIScene.Tweener.Play (true);
            _cancelButton.OnButtonClick += CancelButtonClick;

            base.Show ();
        }

        private void DragArea_OnDragStart (Vector2 eventPosition) {
            if (OnDragStart != null) {
                OnDragStart (eventPosition);
            }
        }

        private void DragArea_OnDrag (Vector2 eventPosition) {
            if (OnDrag != null) {
                OnDrag (eventPosition);
            }
        }

        private void CancelButtonClick (ActionChooseButton actionButton) {
            if (OnActionClick != null) {
                OnActionClick (-1);
            }
        }

        private void ActionButton_OnOnButtonClick (ActionChooseButton actionButton) {
            if (OnActionClick != null) {
                OnActionClick (actionButton.Id);
            }
        }

        public override void Hide () {
            _dragArea.OnAreaDragStart -= DragArea_OnDragStart;
            _dragArea.OnAreaDrag -= DragArea_OnDrag;
            _dragArea.gameObject.SetActive (false);
            _indicatorSprite.enabled = false;
            _cancelButton.OnButtonClick -= CancelButtonClick;
            StartCoroutine (CHide ());
        }

        private IEnumerator CHide () {
            SystemUIScene.Tweener.tweenTarget = this.gameObject;
            SystemUIScene.Tweener.Play (false);
            // Buttons are destroyed only after the hide tween's duration, so they stay visible
            // while it plays. The duration is read from a TweenPosition that must sit on this same
            // object.
            yield return new WaitForSeconds (GetComponent<TweenPosition> ().duration);
            foreach (var button in _actionButtons) {
                button.OnButtonClick -= ActionButton_OnOnButtonClick;
                Destroy (button.gameObject);
            }
            _actionButtons.Clear ();
        }
    }
}
