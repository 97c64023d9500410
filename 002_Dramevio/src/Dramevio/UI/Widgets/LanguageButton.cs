/*
 * A button for one language: when clicked, it reports its serialized language code through
 * OnLangSwitcherClick.
 */
namespace Dramevio.UI.Widgets
{
    using UnityEngine;

    public class LanguageButton : MonoBehaviour
    {
        public LanguageCode lang;
        public UISprite highLight;

        public event LanguageWidget.LanguageSettingsChange OnLangSwitcherClick;

        private void OnClick()
        {
            if (OnLangSwitcherClick != null)
            {
                // The code passed on is the one set in the inspector for this button.
                OnLangSwitcherClick(this.lang);
            }
        }
    }
}
