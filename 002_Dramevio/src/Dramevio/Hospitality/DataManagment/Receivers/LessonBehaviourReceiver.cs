/*
 * Loads a lesson script JSON resource, keyed by "ls-" plus the given key, and routes the result
 * according to which scene built the receiver.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Hospitality.Lessons.Model;
using UnityEngine;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
	public class LessonBehaviourReceiver : ResourceJsonReceiver<LessonContainer>
	{
		public const string LESSON_SCRIPT_PREFIX = "ls-";

		public LessonBehaviourReceiver(AppGameRootScene scene, string resourceKey) : base(AppResourcesManager.GetResourceDescriptor(LESSON_SCRIPT_PREFIX + resourceKey), true)
		{
			// In the game scene the model becomes the scene's current lesson behaviour.
			OnProcessed += lessonModel => scene.CurrentLessonBehaviour.SetSerialized(lessonModel);
		}

		public LessonBehaviourReceiver(AppLobbyScene scene, string resourceKey) : base(AppResourcesManager.GetResourceDescriptor(LESSON_SCRIPT_PREFIX + resourceKey), true)
		{
			// In the lobby each model is appended, so several receivers collect their lessons into
			// one list.
			OnProcessed += lessonModel => scene.LoadedPackageLessons.Add(lessonModel);
		}
	}
}
