/*
 * Shows a button that runs its callback at most once per Show, then hides itself on click.
 */
using UnityEngine;
using System;

public class CompleteButtonWidget : Widget {
	Action _callback;

	public void Show(Action callback) {
		_callback = callback;
		Show();
	}

    public void BtnClick() {
        if (_callback != null) {
            _callback();
            _callback = null;
        }

		Hide();
	}
}
