using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;

// LessonsSettings as LessonsSettingsReceiver.cs declares it, while that file waits for the receivers; this file
// goes when LessonsSettingsReceiver.cs comes into the build.
namespace Dramevio.Hospitality.DataManagment.Receivers
{
	public class LessonsSettings
	{
		public Dictionary<string,TopicsResponse.LessonData> lessons;
	}
}
