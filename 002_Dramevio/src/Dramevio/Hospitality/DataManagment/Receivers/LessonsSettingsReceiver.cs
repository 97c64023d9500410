/*
 * Loads the "lessons-settings" JSON resource, a map of lesson data by key, and stores it on the
 * App instance once processed.
 */
using System.Collections.Generic;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
	public class LessonsSettings
	{
		/// <summary>
		/// Keyed by string; each value is lesson data from the topics response model.
		/// </summary>
		public Dictionary<string,TopicsResponse.LessonData> lessons;
	}

	public class LessonsSettingsReceiver : ResourceJsonReceiver<LessonsSettings>
	{
		const string _LESSON_SETTINGS_RES_KEY = "lessons-settings";

		public LessonsSettingsReceiver() : base(AppResourcesManager.GetResourceDescriptor(_LESSON_SETTINGS_RES_KEY))
		{
			OnProcessed += OnSettingLoaded;
		}

		private void OnSettingLoaded(LessonsSettings lessonsSettings)
		{
			UnitySingleton<App>.Instance.LessonsSettings = lessonsSettings;
		}
	}
}
