/*
 * Holds the UI camera and an inspector-filled list of widget components, and hands out the first
 * widget that matches a requested type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI
{
    public class HKGameUIManager : UnitySingleton<HKGameUIManager>
    {
		[SerializeField]
		private UICamera _uiCamera;
		#region Widgets

		[SerializeField]
		private List<Component> _widgets;

		public UICamera UICamera
		{
			get
			{
				return _uiCamera;
			}
		}

        /// <summary>
        /// Scans the list in order and returns the first widget whose runtime type is T or derives
        /// from T. When two widgets match, list order decides which one is returned; when none
        /// match, the result is null.
        /// </summary>
        public T GetWidget<T>() where T : Component
        {
            foreach (Component widget in _widgets)
            {
                if (typeof(T).IsAssignableFrom(widget.GetType()))
                {
                    return widget as T;
                }
            }
            return null;
        }

		#endregion

		#region IInitializable
		public IEnumerator Initialize()
		{
            yield return null;
		} 
		#endregion
	}
}
