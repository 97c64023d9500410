/*
 * Widget that holds a serialized sprite reference and adds no behaviour to the Widget base.
 */
using UnityEngine;

public class SpriteWidget : Widget
{
    [SerializeField]
    UISprite _sprite;
}
