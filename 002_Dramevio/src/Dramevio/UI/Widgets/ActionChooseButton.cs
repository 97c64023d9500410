/*
 * A choice button whose icon atlas, icon sprite and label are set through write-only properties,
 * and which reports a click by passing itself to OnButtonClick subscribers.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
		public class ActionChooseButton : MonoBehaviour
		{
				[SerializeField]
				private UISprite _iconSprite;

				[SerializeField]
				private UILabel _textLabel;

				public int Id
				{
						get;
						set;
				}

				public UIAtlas Atlas
				{
						set
						{
								_iconSprite.atlas = value;
						}
				}

				public string IconSpriteName
				{
						set
						{
								_iconSprite.spriteName = value;
						}
				}

				public string Text
				{
						set
						{
								_textLabel.text = value;
						}
				}

				private void OnClick()
				{
						// The raise is skipped when nothing has subscribed. Listeners can use Id
						// to tell the buttons apart.
						if(OnButtonClick != null)
						{
								OnButtonClick(this);
						}
				}

				public delegate void ActionChooseButtonClick(ActionChooseButton actionButton);

				public event ActionChooseButtonClick OnButtonClick;
		}
}
