using System;
using UnityEngine;

namespace Dramevio.UI
{
    /// <summary>
    /// One tool button of the trolley: the tool's key, the key of its description text, its icon and
    /// the marker of the tool in use. A click reports the tool itself as the sender.
    /// </summary>
    public class TrolleyToolViewController : MonoBehaviour
    {
        public event EventHandler OnTrolleyToolClick;

        public string toolKey;
        public string toolDescription;
        public UIButton button;
        public UISprite icon;

        [SerializeField]
        private GameObject _currentMarker;

        private bool _isCurrent;

        public bool isCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                NGUITools.SetActive(_currentMarker, value);
            }
        }

        public UIAtlas Atlas
        {
            get { return icon.atlas; }
            set { icon.atlas = value; }
        }

        public string IconName
        {
            get { return icon.spriteName; }
            set { icon.spriteName = value; }
        }

        public void ToolBtnClick()
        {
            if (OnTrolleyToolClick != null)
            {
                OnTrolleyToolClick(this, EventArgs.Empty);
            }
        }
    }
}
