using UnityEngine;

public static class GameObjectUtils
{
    /// <summary>
    /// Puts the object and everything under it on the named layer.
    /// </summary>
    public static void ChangeLayersRecursively(Transform root, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        foreach (var t in root.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }
}
