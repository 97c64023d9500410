// Stand-in for NGUI's UILabel: a widget holding a text. The stand-in's font is fixed-advance: each
// character is half as wide as the 16-pixel line is high, which gives the printed size.
using UnityEngine;

public class UILabel : UIWidget
{
    private const int FontSize = 16;

    [SerializeField] private string mText = "";
    [SerializeField] private NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

    /// <summary>A property, as NGUI's is, so that bindings can set it by reflection; null becomes "".</summary>
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    /// <summary>How the lines sit in the label's width (Automatic follows the pivot: left).</summary>
    public NGUIText.Alignment alignment
    {
        get { return mAlignment; }
        set { mAlignment = value; }
    }

    /// <summary>The text as printed; the stand-in neither wraps nor shrinks it.</summary>
    public string processedText
    {
        get { return mText; }
    }

    /// <summary>Size of the printed text: longest line by number of lines.</summary>
    public Vector2 printedSize
    {
        get
        {
            if (mText.Length == 0) return Vector2.zero;
            var lines = mText.Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * FontSize * 0.5f, lines.Length * FontSize);
        }
    }
}

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified
    }
}
