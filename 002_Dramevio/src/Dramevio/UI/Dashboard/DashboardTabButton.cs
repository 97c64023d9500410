/*
 * A dashboard tab that mirrors its UIToggle's state every frame and raises OnDashboardTabClick
 * when clicked.
 */
using static SystemUIScene;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    [RequireComponent(typeof(UIToggle))]
    public class DashboardTabButton : DashboardWidgetButton
    {
        public event ClickEvent OnDashboardTabClick;
        private UIToggle        _toggle;

        void Start ()
        {
            _toggle = GetComponent<UIToggle>();
        }

        void Update ()
        {
            // _toggle is assigned in Start, which Unity runs before the first Update, so it is
            // available here.
            SetSelected(_toggle.value, true);
        }

        public void SetEnabled(bool state)
        {
            gameObject.SetActive(state);
        }

        void OnClick()
        {
            // The event is raised only when at least one handler is subscribed.
            if (OnDashboardTabClick != null) OnDashboardTabClick();
        }
    }
}
