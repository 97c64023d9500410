/*
 * Returns the running platform's name as a string, reporting Android whenever the app runs inside
 * the Unity editor.
 */
using UnityEngine;

namespace Dramevio.Core
{
	public static class RuntimePlatformResolver
	{
		public static string RuntimePlatform()
		{
			string runtimePlatform = null;

			if (Application.isEditor)
				runtimePlatform = UnityEngine.RuntimePlatform.Android.ToString();
			else
				runtimePlatform = Application.platform.ToString();
			
			return runtimePlatform;
		}
	}
}
