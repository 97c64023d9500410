using UnityEngine;

/// <summary>
/// A label that can be shown right to left: while isArabic is set, its alignment is mirrored
/// (left-aligned text is right-aligned); clearing it restores the alignment it had before.
/// </summary>
public class UILabelExt : UILabel
{
    private bool _isArabic;
    private NGUIText.Alignment _ltrAlignment;

    public bool isArabic
    {
        get { return _isArabic; }
        set
        {
            if (_isArabic == value)
                return;

            _isArabic = value;
            if (_isArabic)
            {
                _ltrAlignment = alignment;
                alignment = _ltrAlignment == NGUIText.Alignment.Right ? NGUIText.Alignment.Left
                    : _ltrAlignment == NGUIText.Alignment.Center || _ltrAlignment == NGUIText.Alignment.Justified ? _ltrAlignment
                    : NGUIText.Alignment.Right;
            }
            else
            {
                alignment = _ltrAlignment;
            }
        }
    }
}
