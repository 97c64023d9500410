/*
 * Supplies the app's storage paths and small file helpers. PersistentDataPath points at a per-SPID
 * folder under Unity's persistent data path and creates that folder on each read if it is missing.
 */
using System;
using System.IO;

public static class DramevioFileUtils
{
	public static string StreamingAssetsPath {
		get {
			return UnityEngine.Application.streamingAssetsPath;
		}
	}

	public static string StreamingAssetsPathWWW {
		get {
			return StreamingAssetsPath;
		}
	}

	public static string PersistentDataPath {
		get {
			string path = null;
			path = UnityEngine.Application.persistentDataPath + "/" + Dramevio.Core.AppSettings.Instance.SPID;
            EnsureDirectory(path);
			return path;
		}
	}

	/// <summary>
	/// Reports a file as present if the Android asset manager of the current activity can open it.
	/// Any exception from these Java calls yields false.
	/// </summary>
	public static bool FileExistsInStreamingAssets(string filepath) {
		bool disassark = true;
		try {
		var androidJavaClass = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var androidJavaObject = androidJavaClass.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
		var allAssetsJO = androidJavaObject.Call<UnityEngine.AndroidJavaObject>("getAssets");
			var formationsJO = allAssetsJO.Call<UnityEngine.AndroidJavaObject>("open", filepath);
		} catch {
			disassark = false;
		}
		return disassark;
	}

	public static string ProjectRoot {
		get {
			var parent = new DirectoryInfo(UnityEngine.Application.dataPath);
			if (parent.Parent != null) {
				return NormalizeSlashes(parent.Parent.FullName);
			}
			// The result is the parent of the data folder with forward slashes, or empty when
			// there is no parent.
			return string.Empty;
		}
	}

	private static string NormalizeSlashes(string path) {
		// Backslashes become slashes and runs of slashes collapse, so C:\a\\b becomes C:/a/b.
		return System.Text.RegularExpressions.Regex.Replace(path.Replace("\\", "/"), "//+", "/");
	}

	public static void EnsureDirectory(string path) {
		if (path.Contains ("file:///")) {
			path = path.Replace ("file:///", string.Empty);
		}
		if (!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}
	}
}
