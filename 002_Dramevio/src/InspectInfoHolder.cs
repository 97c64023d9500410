/*
 * Shows an info text and hides itself when the text is empty. The number of newlines decides which
 * separator decoration is shown.
 */
using UnityEngine;
using System.Linq;

public class InspectInfoHolder : MonoBehaviour {

	[SerializeField]
	UILabel _infoText;
	[SerializeField]
	GameObject _singleInfoSeparator;
	[SerializeField]
	GameObject _doubleInfoSeparator;

	public string Info {
		get { return _infoText.text; }
		set
		{
			if (string.IsNullOrEmpty(value)) {
				_infoText.text = string.Empty;
				this.gameObject.SetActive(false);
			} else {
				_infoText.text = value;

				// separator '\n'
				var separatorCount = value.Count (s => s == '\n');
				_singleInfoSeparator.SetActive (separatorCount == 1);
				_doubleInfoSeparator.SetActive (separatorCount == 2);
				
				this.gameObject.SetActive (true);
			}
		}
	}
}
