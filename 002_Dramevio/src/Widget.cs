/*
 * Base for UI elements that can be shown and hidden and can flip to a right-to-left layout. Show
 * activates the object and caches its RTLPanel and UILabelExt children, inactive ones included.
 * Setting isRTL passes the flag to each cached child.
 */
using UnityEngine;


public class Widget : MonoBehaviour
{
    private bool _isRTL;
    private UILabelExt[] _labelsArray;
    private RTLPanel[] _rtlPanelsArray;

    public bool isRTL
    {
        get { return _isRTL; }
        set
        {
            if (_isRTL == value)
                return;

            _isRTL = value;

            for(int i = 0; i < _rtlPanelsArray.Length; i++)
            {
                _rtlPanelsArray[i].IsArabic = isRTL;
            }

            for (int i = 0; i < _labelsArray.Length; i++) 
            {
                _labelsArray[i].isArabic = isRTL;
            }
        }
    }

    public virtual void Show()
    {
        NGUITools.SetActive(gameObject, true);
        // Scanned again on every Show, so children added since the last Show are included.
        _rtlPanelsArray = gameObject.GetComponentsInChildren<RTLPanel>(true);
        _labelsArray = gameObject.GetComponentsInChildren<UILabelExt>(true);
    }

    public virtual void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
