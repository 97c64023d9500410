using System.Collections.Generic;
using System.IO;
using Dramevio.Hospitality.DataManagment.Receivers;
using UnityEngine;

// The part of App that the settings and the lesson tree use, while App.cs still waits for navigation, NGUI and
// the network types. Its members are App.cs's own; this file goes when App.cs comes into the build.
public class App : UnitySingleton<App>
{
    private LessonsSettings _lessonsSettings;
    private Dictionary<string, List<string>> _packagesByFeatures = new Dictionary<string, List<string>>();

    public Dictionary<string, List<string>> PackagesByFeatures
    {
        get
        {
            return _packagesByFeatures;
        }
        set
        {
            _packagesByFeatures = value;
        }
    }

    public LessonsSettings LessonsSettings
    {
        get
        {
            return _lessonsSettings;
        }
        set
        {
            _lessonsSettings = value;
        }
    }

    /// <summary>
    /// Reloading the scene needs the navigation of App.cs, so only the clearing is here.
    /// </summary>
    public static void ClearCache(bool clearUserSettings = false, bool withReloadScene = false)
    {
        if (withReloadScene)
        {
            throw new System.NotSupportedException("Reloading the scene comes with App.cs");
        }
        if (clearUserSettings)
        {
            PlayerPrefs.DeleteAll();
        }
        var directories = Directory.GetDirectories(Application.persistentDataPath);
        foreach (var dir in directories)
        {
            Directory.Delete(dir, true);
        }
    }
}
