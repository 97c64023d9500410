/*
 * Builds a lookup from resource keys to descriptors out of a loaded resources manifest, and hands
 * out copies of those descriptors to callers. A manifest is passed to ProcessLoadedManifest, which
 * walks every dictionary in it and registers each entry. Registering picks a resource type from
 * the file extension and a load path from the DLC setting and the path prefix. The static lookups
 * GetResourceDescriptor and GetResourcesDescriptors read the static map, so they only work after a
 * manifest has been processed. IsManifestLoadNeeded compares the held manifest's version and
 * subversion against the user settings of the first feature.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Dramevio.Core;
using Dramevio.Common.AppResourcesEditor.Model;

/// <summary>
/// The instance is kept across scene loads, while the key map is static so the static lookups can
/// reach it without the instance.
/// </summary>
public class AppResourcesManager : UnitySingleton<AppResourcesManager>
{
    private static Dictionary<string, ResourceDescriptor> _resourcesMap;
    private AppResourcesManifest _manifest;

    public bool IsInitialized { get { return _manifest != null && _resourcesMap != null; } }
    public AppResourcesManifest Manifest { get { return _manifest; } }

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static ResourceDescriptor GetResourceDescriptor(string resKey)
    {
        // This is hit when no manifest has been processed yet; each failure is logged and returns
        // null instead of throwing.
        if (_resourcesMap == null)
        {
            Debug.LogError("Can't load resource " + resKey + " no manifest loaded!");
            return null;
        }

        ResourceDescriptor resDescription;
        if (_resourcesMap.TryGetValue(resKey, out resDescription))
        {
            // A copy is returned, so a caller that edits the descriptor leaves the stored entry
            // unchanged.
            return resDescription.Clone();
        }
        else Debug.LogError("Can't find " + resKey + " resource");
        return null;
    }

    public static List<ResourceDescriptor> GetResourcesDescriptors(List<string> info)
    {
        // Keys that are missing log an error through GetResourceDescriptor and are dropped here as
        // nulls, so the result can be shorter than the input.
        var resources = info.Select(GetResourceDescriptor).Where(res => res != null).ToList();
        return resources.Distinct().ToList();
    }

    /// <summary>
    /// Changes the list that is passed in and returns that same list, keeping the first occurrence
    /// of each string; the double loop is quadratic in the list length.
    /// </summary>
    public static List<string> ExcludeDuplicateResources(List<string> resourcesList)
    {
        var indexToRemove = new List<int>();
        for (int i = 0; i < resourcesList.Count - 1; i++)
        {
            for (int j = i + 1; j < resourcesList.Count; j++)
            {
                // A later index can match several earlier entries, so the Contains check keeps it
                // from being queued twice.
                if (resourcesList[i] == resourcesList[j] && !indexToRemove.Contains(j))
                {
                    indexToRemove.Add(j);
                }
            }
        }

        indexToRemove.Sort();
        int index = 0;
        foreach (int ind in indexToRemove)
        {
            // Each earlier removal shifts the later items left by one. For ["a","b","a","a"] the
            // indexes are 2 and 3, so RemoveAt(2) then RemoveAt(3-1) leaves ["a","b"].
            resourcesList.RemoveAt(ind - index);
            index++;
        }
        return resourcesList;
    }

    public bool IsManifestLoadNeeded()
    {
        // A load is also needed when nothing is loaded yet; IsInitialized is checked first so
        // Manifest is never read while it is null.
        if (!IsInitialized ||
            (Manifest.version != AppSettings.Instance.UserSettings.ContentVersion(AppSettings.Instance.Features[0].FeatureId)) ||
            (Manifest.subversion != AppSettings.Instance.UserSettings.ContentSubVersion(AppSettings.Instance.Features[0].FeatureId)))
        {
            return true;
        }

        return false;
    }

    public void ProcessLoadedManifest(AppResourcesManifest manifest)
    {
        int potentialVersion = AppSettings.Instance.UserSettings.ContentVersion(AppSettings.Instance.Features[0].FeatureId);
        _manifest = manifest;

        if (_manifest != null)
        {
            // Every call builds a fresh map, so entries from an earlier manifest do not carry
            // over. A null manifest only logs an error and leaves any earlier map as it was.
            _resourcesMap = new Dictionary<string, ResourceDescriptor>();
            foreach (var dic in _manifest.dictionaries)
            {
                foreach (var res in dic.Value.resources)
                    RegisterResource(res.Key, res.Value, potentialVersion, res.Value.version, AppSettings.Instance.USE_DLC);
            }
        }
        else
        {
            Debug.LogError("Can't load resources manifest!");
        }
    }

    public void Clear()
    {
        _manifest = null;
        // The dictionary object is kept and only emptied; IsInitialized turns false because the
        // manifest is now null.
        if (_resourcesMap != null)
            _resourcesMap.Clear();
    }

    private void RegisterResource(string key, AppResourceData data, int contentVersion, int contentSubversion, bool useDlc)
    {
        // On a duplicate key across dictionaries, the first registration wins and later ones are
        // only logged.
        if (_resourcesMap.ContainsKey(key))
        {
            Debug.LogError("_resourcesMap contains " + key + " resource");
            return;
        }

        ResourceType resType = ResolveDataType(data.value);
        if (resType == ResourceType.Unsupported)
        {
            Debug.LogError("Unsupported type detected of " + key + " resource");
            return;
        }

        var platformName = RuntimePlatformResolver.RuntimePlatform();
        string path = null;
        // In DLC mode the path keeps its extension and is prefixed by version folders. With
        // contentVersion 3, contentSubversion 7 and "%OS%/Previews/a.png", it becomes "3/7/" +
        // platformName + "/Previews/a.png".
        if (useDlc)
        {
            path = contentVersion + "/" + contentSubversion + "/" + data.value.Replace("%OS%", platformName);
        }
        else if (data.value.StartsWith("%OS%"))
        {
            // The +1 skips the separator after the prefix, so "%OS%/Previews/a.png" becomes
            // "Previews/a.png" and then "Previews/a" once the extension is cut.
            path = data.value.Substring("%OS%".Length + 1);
            var ind = path.LastIndexOf('.');
            // ResolveDataType has already rejected names without a known extension, so a dot is
            // present here. A value with neither prefix outside DLC mode keeps a null path.
            path = path.Substring(0, ind);
        }
        else if (data.value.StartsWith("Common"))
        {
            path = data.value.Substring("Common".Length + 1);
            var ind = path.LastIndexOf('.');
            path = path.Substring(0, ind);

        }

        // The descriptor's subversion comes from the user settings of the first feature, not from
        // the subversion argument.
        var item = new ResourceDescriptor(key, path, resType, AppSettings.Instance.UserSettings.ContentSubVersion(AppSettings.Instance.Features[0].FeatureId));
        _resourcesMap.Add(key, item);
    }

    private ResourceType ResolveDataType(string value)
    {
        ResourceType resType = ResourceType.Unsupported;
        // Path.GetExtension keeps the leading dot, and the comparisons are case-sensitive, so
        // ".PNG" resolves as Unsupported.
        var extension = Path.GetExtension(value);
        if (extension.Equals(".prefab"))
            resType = ResourceType.Object;
        else if (extension.Equals(".mp3") || extension.Equals(".wav") || extension.Equals(".ogg"))
            resType = ResourceType.Audio;
        else if (extension.Equals(".png") || extension.Equals(".jpg"))
            resType = ResourceType.Texture;
        else if (extension.Equals(".json") || extension.Equals(".txt") || extension.Equals(".xml"))
            resType = ResourceType.Text;
        else if (extension.Equals(".mp4"))
            resType = ResourceType.Video;
        return resType;
    }
}

[System.Serializable]
public class ResourceDescriptor
{
    public string key;
    public string path;
    public ResourceType type;
    public int subversion;

    public ResourceDescriptor(string key, string path, ResourceType type, int subversion = 0)
    {
        this.key = key;
        this.type = type;
        this.path = path;
        this.subversion = subversion;
    }

    public ResourceDescriptor()
    {

    }

    /// <summary>
    /// Makes a field-by-field copy through the empty constructor; all fields are strings, enums or
    /// ints.
    /// </summary>
    public ResourceDescriptor Clone()
    {
        ResourceDescriptor cl = new ResourceDescriptor();
        cl.key = key;
        cl.path = path;
        cl.type = type;
        cl.subversion = subversion;
        return cl;
    }
}
