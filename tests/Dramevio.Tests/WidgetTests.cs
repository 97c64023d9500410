/*
 * Builds NGUI widgets by hand from bare GameObjects, fills their private fields by reflection and
 * checks their behaviour. The login form must report the typed values when submit is clicked, and
 * switching to right-to-left must mirror an anchored label inside an RTLPanel and then restore it.
 * Child makes a named child holding one component, and Wire sets a non-public instance field by
 * name.
 */
using System.Reflection;
using Dramevio.UI.View;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class WidgetTests : World
    {
        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        private static void Wire(object target, string field, object value)
        {
            // GetField returns null when no non-public instance field has that name, so a renamed
            // field makes SetValue throw and the test fails while wiring.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void LoginFormRaisesSubmitWithTheTypedValuesWhenItsButtonIsClicked()
        {
            var root = new GameObject("enter");
            var form = root.AddComponent<EnterWidget>();
            var userName = Child<UILabel>(root, "name");
            var password = Child<UIInput>(root, "password");
            var remember = Child<UIToggle>(root, "remember");
            var submit = Child<UIButton>(root, "submit");
            Wire(form, "_userName", userName);
            Wire(form, "_userPass", password);
            Wire(form, "_remember", remember);
            // The button reaches SubmitClick only through this delegate; nothing else links the
            // button to the form.
            submit.onClick.Add(new EventDelegate(form, "SubmitClick"));
            LoginEventArgs sent = null;
            form.OnSubmitClick += (sender, e) => sent = e;
            Frames(1);

            userName.text = "anna@example.org";
            password.value = "secret";
            // Clicking the toggle is expected to switch it on, and that state is what IsRemember
            // reports below.
            UICamera.Notify(remember.gameObject, "OnClick", null);
            UICamera.Notify(submit.gameObject, "OnClick", null);

            Assert.Equal("anna@example.org", sent.Login);
            Assert.Equal("secret", sent.Password);
            Assert.True(sent.IsRemember);
        }

        [Fact]
        public void RightToLeftMirrorsPanelChildrenAndLabelsAndBack()
        {
            var root = new GameObject("widget");
            var widget = root.AddComponent<Widget>();
            var panel = Child<RTLPanel>(root, "panel");
            panel.SetDimensions(400, 100);
            var title = Child<UILabelExt>(panel.gameObject, "title");
            title.alignment = NGUIText.Alignment.Left;
            title.leftAnchor.Set(0f, 10f);
            title.rightAnchor.Set(0f, 110f);
            title.SetAnchor(panel.transform);
            // The 400-wide panel spans −200 to 200 around its origin. Anchors at 10 and 110 from
            // the left edge put the label at −190 to −90, giving center −140 and width 100.
            Assert.Equal(-140f, title.transform.localPosition.x);

            widget.Show();
            widget.isRTL = true;
            Frames(1);
            // Mirrored, the label spans 90 to 190, so its center moves to 140 while its width of
            // 100 is kept.
            Assert.Equal(140f, title.transform.localPosition.x);
            Assert.Equal(100, title.width);
            Assert.Equal(NGUIText.Alignment.Right, title.alignment);

            // Turning RTL off restores the position and the alignment, so mirroring is undone
            // rather than applied a second time.
            widget.isRTL = false;
            Frames(1);
            Assert.Equal(-140f, title.transform.localPosition.x);
            Assert.Equal(NGUIText.Alignment.Left, title.alignment);
        }
    }
}
