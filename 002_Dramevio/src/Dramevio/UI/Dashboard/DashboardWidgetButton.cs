/*
 * Drives the look and clickability of a dashboard button made of a rim sprite that carries the
 * UIButton and collider, background sprites, a label and extra tinted widgets. SetupColors
 * supplies the palette, and SetActive applies the active or inactive tint and enables clicks.
 * SetSelected swaps the label and widget colors and blocks clicks while selected, using the active
 * flag SetActive recorded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    public class DashboardWidgetButton : MonoBehaviour
    {
        [SerializeField]
        private UISprite _rimSprite;

        [SerializeField]
        private List<UISprite> _backgroundSprite;

        [SerializeField]
        private List<UIWidget> _affectedWidgets = new List<UIWidget>();

        [SerializeField]
        private UILabel _textLabel;

        private UIButton _button;

        private Collider _collider;

        private bool _isActive = true;

        /// <summary>
        /// All three colors default to white, so every state looks the same until SetupColors is
        /// called.
        /// </summary>
        protected Color _activeColor = Color.white;

        protected Color _inactiveColor = Color.white;

        protected Color _selectedColor = Color.white;
        
        #region Properties

        public string Text
        {
            set { _textLabel.text = value; }
        }

        public UISprite RimSprite
        {
            get { return _rimSprite; }
        }

        protected UILabel TextLabel
        {
            get { return _textLabel; }
        }

        #endregion
        
        #region UnityMethods

        private void OnEnable()
        {
            _button = _rimSprite.GetComponent<UIButton>();
            _collider = _rimSprite.GetComponent<Collider>();
        }

        #endregion

        #region PublicMethods

        public void SetupColors(Color activeColor, Color inactiveColor, Color selectedColor)
        {
            _activeColor = activeColor;
            _inactiveColor = inactiveColor;
            _selectedColor = selectedColor;
        }

        public virtual void SetActive(bool state)
        {
            // Also looked up here because SetActive can run before OnEnable has cached the
            // components.
            _button = _button ?? _rimSprite.GetComponent<UIButton>();
            // Default, hover and pressed all get the same color, so an inactive button gives no
            // hover or press feedback.
            _button.defaultColor = !state ? _inactiveColor : _activeColor;
            _button.hover = !state ? _inactiveColor : _activeColor;
            _button.pressed = !state ? _inactiveColor : _activeColor;

            _collider = _collider ?? _rimSprite.GetComponent<Collider>();
            _collider.enabled = state;
            _isActive = state;
        }

        public virtual void SetSelected(bool state, bool isColliderAffected = true)
        {
            // The first background sprite stands for the current selection state; when it already
            // matches, nothing is recolored. With no background sprites, the check is skipped and
            // colors are always applied.
            if (_backgroundSprite.Count != 0 && _backgroundSprite[0].enabled == state)
            {
                return;
            }

            foreach(UISprite sprite in _backgroundSprite)
            {
                sprite.enabled = state;
            }

            // Deselecting restores the active color even on an inactive button.
            _textLabel.color = !state ? _activeColor : _selectedColor;

            foreach (UIWidget widget in _affectedWidgets)
            {
                widget.color = !state ? _activeColor : _selectedColor;
            }

            if (_collider != null)
            {
                if (isColliderAffected)
                {
                    // A selected button can't be clicked. On deselect, the collider comes back
                    // only if SetActive last left the button active. The step is skipped when no
                    // collider has been cached yet.
                    _collider.enabled = !state && _isActive;
                }
            }
        }

        #endregion
    }
}
