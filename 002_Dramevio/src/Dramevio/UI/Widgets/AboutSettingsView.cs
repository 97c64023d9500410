/*
 * Exposes two labels on the about panel as string properties that read and write the displayed
 * text directly; both labels must be assigned in the inspector.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class AboutSettingsView : MonoBehaviour
    {
        [SerializeField] private UILabel _spidLabel = null;
        [SerializeField] private UILabel _versionLabel = null;

        public string Spid
        {
            get { return _spidLabel.text; }
            set { _spidLabel.text = value; }
        }

        public string Version
        {
            get { return _versionLabel.text; }
            set { _versionLabel.text = value; }
        }
    }
}
