/*
 * Mirrors the horizontal anchoring of every direct child when the Arabic flag changes, and passes
 * the flag on to any UILabelExt it finds.
 */
using UnityEngine;

public class RTLPanel : UIWidget
{
    private bool _isArabic;

    public bool IsArabic
    {
        get
        {
            return _isArabic;
        }
        set
        {
            // Running the mirroring twice restores the original layout, so this early return keeps
            // the flag and the anchors in step.
            if (_isArabic == value)
            {
                return;
            }
            _isArabic = value;
            var target = -1;
            var tempNum = 0;
            for (var i = 0; i < transform.childCount; ++i)
            {
                var lbl = transform.GetChild(i).GetComponent<UIRect>();
                tempNum = lbl.leftAnchor.absolute;
                // For example, left (0, 10) and right (1, -20) become left (1, 20) and right (0,
                // -10). Any non-zero relative becomes 0.
                target = lbl.leftAnchor.relative != 0 ? 0 : 1;
                lbl.leftAnchor.Set(target, -lbl.rightAnchor.absolute);
                target = lbl.rightAnchor.relative != 0 ? 0 : 1;
                lbl.rightAnchor.Set(target, -tempNum);

                var originalLabel = lbl.GetComponent<UILabelExt>();
                if (originalLabel)
                {
                    originalLabel.isArabic = _isArabic;
                }
            }
        }
    }
}
