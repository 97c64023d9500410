using System.Collections.Generic;
using System.IO;
using Dramevio.Common.Requests.Auth;
using Dramevio.Hospitality.Common.VideoServices;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.LessonsStructure.Model;
using UnityEngine;

// The part of App that the settings, the lesson tree and the receivers use, while App.cs still waits for
// navigation. Its members are App.cs's own; this file goes when App.cs comes into the build.
public class App : UnitySingleton<App>
{
    private List<Category> _lessons;
    private LessonsSettings _lessonsSettings;
    private VideoDataResponse _videoData;
    private SpidInfoResponse _spidInfo;
    private Dictionary<string, List<string>> _packagesByFeatures = new Dictionary<string, List<string>>();

    public List<Category> Lessons
    {
        get
        {
            return _lessons;
        }
        set
        {
            _lessons = value;
        }
    }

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

    public VideoDataResponse VideoData
    {
        get
        {
            return _videoData;
        }
        set
        {
            _videoData = value;
        }
    }

    public SpidInfoResponse SpidInfo
    {
        get
        {
            return _spidInfo;
        }
        set
        {
            _spidInfo = value;
        }
    }

    public ServerInfoData ServerInfo
    {
        get { return SpidInfo == null ? null : SpidInfo.serverInfo; }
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
