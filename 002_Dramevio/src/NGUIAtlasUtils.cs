using System.Linq;
using UnityEngine;

/// <summary>
/// Atlases built at run time from loaded textures: one sprite per texture, named after it unless names are
/// given.
/// </summary>
public static class NGUIAtlasUtils
{
    public static UIAtlas CreateAtlas(string name)
    {
        return new GameObject(name).AddComponent<UIAtlas>();
    }

    public static void SetupAtlas(string name, UIAtlas atlas, Texture2D[] textures, string[] spriteNames = null)
    {
        atlas.name = name;
        atlas.spriteList = textures.Select((texture, i) => new UISpriteData
        {
            name = spriteNames == null ? texture.name : spriteNames[i],
            width = texture.width,
            height = texture.height
        }).ToList();
        atlas.MarkAsChanged();
    }
}
