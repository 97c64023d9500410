/*
 * A widget that shows or hides its GameObject and raises parameterless events when its report
 * button or background is clicked.
 */
using UnityEngine;

public class ReportWidget : Widget
{
	public delegate void ClickEvent();

	public event ClickEvent OnReportBtnClick;
	public event ClickEvent OnBackgroundClick;

	[SerializeField] private UIButton _backgroundBtn = null;
	[SerializeField] private UIButton _reportBtn = null;

	public override void Show()
	{
		// Clearing the tween target stops the background button from tinting anything on hover or
		// press.
		_backgroundBtn.tweenTarget = null;
		NGUITools.SetActive(gameObject, true);
	}

	public override void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public void ReportBtnClick()
	{
		if (OnReportBtnClick != null)
		{ OnReportBtnClick(); }
	}

	public void BackgroundClick()
	{
		if (OnBackgroundClick != null)
		{ OnBackgroundClick(); }
	}
}
