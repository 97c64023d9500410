// Stand-in for NGUI's NGUITools and NGUIMath: the helpers the game calls to show, hide, create and destroy
// widgets, find cameras and convert screen points; sound volume is kept in PlayerPrefs as NGUI keeps it.
using UnityEngine;

public static class NGUITools
{
    private static bool mLoaded;
    private static float mGlobalVolume = 1f;

    /// <summary>Volume of the UI sounds, saved under "Sound".</summary>
    public static float soundVolume
    {
        get
        {
            if (!mLoaded)
            {
                mLoaded = true;
                mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
            }
            return mGlobalVolume;
        }
        set
        {
            if (mGlobalVolume != value)
            {
                mLoaded = true;
                mGlobalVolume = value;
                PlayerPrefs.SetFloat("Sound", value);
            }
        }
    }

    /// <summary>Random integer between min and max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max) return min;
        return Random.Range(min, max + 1);
    }

    /// <summary>First camera that draws the layer: a UICamera's, then the main camera, then any enabled one.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        foreach (var uiCam in Object.FindObjectsOfType<UICamera>())
        {
            var cam = uiCam.GetComponent<Camera>();
            if (cam && (cam.cullingMask & layerMask) != 0) return cam;
        }
        var main = Camera.main;
        if (main && (main.cullingMask & layerMask) != 0) return main;
        foreach (var cam in Camera.allCameras)
            if ((cam.cullingMask & layerMask) != 0) return cam;
        return null;
    }

    /// <summary>Clones the prefab under the parent with a reset local transform and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            var t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Detaches a GameObject from its parent at once, so layouts skip it, and destroys it at the end of the frame.</summary>
    public static void Destroy(Object obj)
    {
        if (!obj) return;
        var go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    /// <summary>Immediate only in the editor; in a player NGUI defers it like Destroy.</summary>
    public static void DestroyImmediate(Object obj)
    {
        if (!obj) return;
        if (Application.isEditor) Object.DestroyImmediate(obj);
        else Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var comp = (T)t.gameObject.Existing(typeof(T));
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>Widgets look their parent up when asked, so there is no cached parent to refresh.</summary>
    public static void MarkParentAsChanged(GameObject go)
    {
    }

    public static bool GetActive(GameObject go)
    {
        return go && go.activeInHierarchy;
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go) go.SetActive(state);
    }
}

public static class NGUIMath
{
    /// <summary>A screen point in the local space of relativeTo, through the camera that draws its layer.</summary>
    public static Vector2 ScreenToPixels(Vector2 pos, Transform relativeTo)
    {
        int layer = relativeTo.gameObject.layer;
        var cam = NGUITools.FindCameraForLayer(layer);
        if (cam == null)
        {
            Debug.LogWarning("No camera found for layer " + layer);
            return pos;
        }
        var wp = cam.ScreenToWorldPoint(pos);
        return relativeTo.InverseTransformPoint(wp);
    }
}
