// Stand-in for NGUI's UIAtlas: a named list of sprite rectangles inside one texture.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value; }
    }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (var s in mSprites)
            if (s != null && s.name == name) return s;
        return null;
    }

    /// <summary>Sprites look their data up when asked, so there is nothing to refresh.</summary>
    public void MarkAsChanged()
    {
    }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
}
