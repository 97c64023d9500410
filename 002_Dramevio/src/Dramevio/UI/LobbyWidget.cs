/*
 * Shows or hides the lobby's reception sprite object. When the reference is unassigned, it logs an
 * error and changes nothing.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class LobbyWidget : UnitySingleton<LobbyWidget>
    {
        [SerializeField]
        private GameObject _receptionSprite;

        public void Show()
        {
            if (!_receptionSprite)
            {
                Debug.LogError("ReceptionSprite for LobbyWidget doesn't exist");
                return;
            }

            NGUITools.SetActive(_receptionSprite, true);
        }

        public void Hide()
        {
            if (!_receptionSprite)
            {
                Debug.LogError("ReceptionSprite for LobbyWidget doesn't exist");
                return;
            }

            NGUITools.SetActive(_receptionSprite, false);
        }
    }
}
