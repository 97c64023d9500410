/*
 * Edits a list of server strings stored directly in a UIPopupList. Init replaces the items, the
 * add panel collects a new entry that SuccessBtnClick appends and selects, and RemoveBtnClick
 * deletes the selected one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseServerWidget : Widget {
	[SerializeField]
	private GameObject _addingPanel;
	[SerializeField]
	private UIInput _input;
	[SerializeField]
	private UIPopupList _popupList;

	/// <summary>
	/// Linear search for the selected text; returns -1 when nothing matches, and the first index if
	/// entries repeat.
	/// </summary>
	public int CurrentIndex {
		get {
			for (int i = 0; i < _popupList.items.Count; i++) {
				if (_popupList.value == _popupList.items[i]) {
					return i;
				}
			}
			return -1;
		}
		set {
			// value must be a valid index into items.
			_popupList.value = _popupList.items[value];
		}
	}

	public List<string> ServerList {
		get { return _popupList.items; }
	}

	public void Init(string[] servers) {
		_popupList.items.Clear();
		foreach (var server in servers) {
			_popupList.items.Add(server);
		}
	}

	public override void Show() {
		base.Show();
		NGUITools.SetActive(_addingPanel, false);
	}

	public void AddBtnClick() {
		NGUITools.SetActive(_addingPanel, true);
		_input.value = _input.defaultText;
	}

	public void RemoveBtnClick() {
		_popupList.items.Remove(_popupList.value);
		// After removal the first item is selected, or a placeholder text, which CurrentIndex then
		// reports as -1.
		if (_popupList.items.Count > 0) {
			_popupList.value = _popupList.items[0];
		} else {
			_popupList.value = "List is empty";
		}
	}

	public void SuccessBtnClick() {
		_popupList.items.Add(_input.value);
		_popupList.value = _popupList.items[_popupList.items.Count - 1];
		NGUITools.SetActive(_addingPanel, false);
	}

	public void FailBtnClick() {
		NGUITools.SetActive(_addingPanel, false);
	}
}
