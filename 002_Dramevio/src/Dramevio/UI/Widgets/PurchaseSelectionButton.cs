/*
 * A selectable row for one licence option. Callers assign LicInfo and the duration and price text,
 * and availability decides whether the row can be clicked. A change in selection recolours the
 * background and announces the newly chosen row.
 */
using UnityEngine;
using Dramevio.Purchasing.DataModel;

namespace Dramevio.UI.Widgets
{
		public class PurchaseSelectionButton : MonoBehaviour
		{
				[SerializeField]
				private UISprite _backgroundSprite;

				[SerializeField]
				private UILabel _purchaseDurationLabel;

				[SerializeField]
				private UILabel _purchasePriceLabel;

				[SerializeField]
				private GameObject _checkbox;

				[SerializeField]
				private Color _inactiveColor;

				[SerializeField]
				private Color _activeColor;

				public LicenceInfo LicInfo
				{
						get;
						set;
				}

				public string Duration
				{
						set
						{
								_purchaseDurationLabel.text = value;
						}
				}

				public string Price
				{
						set
						{
								_purchasePriceLabel.text = value;
						}
				}

				private void OnEnable()
				{
						// Availability is applied only if LicInfo was set before the object is
						// enabled. With no LicInfo, the collider and checkbox keep their current
						// state.
						if(LicInfo != null)
						{
								GetComponent<BoxCollider>().enabled = LicInfo.isAvailable;
								_checkbox.SetActive(LicInfo.isAvailable);
						}
				}

				public void OnSelectionValueChange(bool value)
				{
						if(LicInfo == null || !LicInfo.isAvailable)
						{
								return;
						}

						_backgroundSprite.color = value ? _activeColor : _inactiveColor;

						// Only selection raises the event. Deselecting just restores the inactive
						// colour.
						if(value && OnPurchaseSelectionChanged != null)
						{
								OnPurchaseSelectionChanged(this);
						}
				}

				public delegate void PurchaseSelectionChanged(PurchaseSelectionButton button);

				public event PurchaseSelectionChanged OnPurchaseSelectionChanged;
		}
}
