// Stand-in for NGUI's TypewriterEffect: when enabled it takes the label's text and shows it again a few
// characters at a time, charsPerSecond of them a second, until the whole text is back.
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;

    private UILabel mLabel;
    private string mFullText = "";
    private float mOffset;
    private bool mReset = true;
    private bool mActive;

    private void OnEnable()
    {
        mReset = true;
        mActive = true;
    }

    private void Update()
    {
        if (!mActive) return;
        if (mReset)
        {
            mReset = false;
            mOffset = 0f;
            mLabel = GetComponent<UILabel>();
            mFullText = mLabel.processedText;
        }
        mOffset += Mathf.Max(1, charsPerSecond) * Time.unscaledDeltaTime;
        int shown = Mathf.Min(mFullText.Length, Mathf.FloorToInt(mOffset));
        mLabel.text = mFullText.Substring(0, shown);
        if (shown >= mFullText.Length) mActive = false;
    }
}
