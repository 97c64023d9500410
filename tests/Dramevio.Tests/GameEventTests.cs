/*
 * Checks GameEventHandler subscriptions. A component subscribed twice to OnMinigameFinished gets
 * one call per dispatch through its private method of that name, and nothing for another event.
 * Once the component is destroyed it gets nothing more, and the subscriber list for that event is
 * left empty.
 */
using System.Collections.Generic;
using Dramevio.Hospitality.Lessons;
using GameEvent;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class GameEventTests : World
    {
        private class Probe : Minigame
        {
            protected override void OnMinigameStart() { }
            public override void OnDebugFinishRight() { }
            public override void OnDebugFinishWrong() { }
        }

        private class Hud : MonoBehaviour
        {
            public readonly List<Minigame> finished = new List<Minigame>();
            private void OnMinigameFinished(Minigame minigame) { finished.Add(minigame); }
        }

        [Fact]
        public void EventsReachSubscribedMembersOnceUntilTheyAreDestroyed()
        {
            var hud = new GameObject("hud").AddComponent<Hud>();
            var game = new Probe();
            GameEventHandler.Subscribe(hud, LessonEvents.OnMinigameFinished);
            GameEventHandler.Subscribe(hud, LessonEvents.OnMinigameFinished);

            GameEventHandler.Dispatch(LessonEvents.OnMinigameFinished, game);
            GameEventHandler.Dispatch(LessonEvents.OnMinigameStarted, game);
            Object.DestroyImmediate(hud.gameObject);
            GameEventHandler.Dispatch(LessonEvents.OnMinigameFinished, game);

            Assert.Equal(new Minigame[] { game }, hud.finished);
            // Subscribers are kept under the event's "LessonEvents.OnMinigameFinished" name, and
            // the destroyed component is gone from that list.
            Assert.Empty(GameEventHandler.subscribedMembers["LessonEvents.OnMinigameFinished"]);
        }
    }
}
