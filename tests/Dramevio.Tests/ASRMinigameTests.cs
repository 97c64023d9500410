/*
 * Runs the ASR minigame inside a real lesson and checks what the player sees and what it scores.
 * The constructor builds the scene the minigame needs and points the SPID info at the local server
 * that _server starts. Start hands the minigame to a LessonBehaviour and records every recognition
 * result in _replies. Until then steps the engine until a test's condition holds. The tests cover
 * two silent attempts, a stop while recording, and a refused connection, and Dispose clears the
 * microphone device and stops the server before the base teardown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AppNavigationService;
using CrazyMinnow.SALSA;
using Dramevio.ASR;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Resources;
using Dramevio.GameEntity;
using Dramevio.Hospitality.Lessons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>
    /// The ASR minigame as a lesson runs it: the game UI scene, the player, the dialogue panel and an actor with
    /// lip-sync in place, the SPID info pointing at the speech-server stand-in, a microphone that hears silence.
    /// </summary>
    public class ASRMinigameTests : World
    {
        /// <summary>
        /// Started once per test instance. Its SpeechPort becomes the qasarHost port, and Dispose
        /// disposes it.
        /// </summary>
        private readonly GameServer.ServerHandle _server = GameServer.Server.Start(0, 0);
        /// <summary>
        /// 800 samples of mono at 8000 Hz make a 0.1 s clip, registered in the constructor under
        /// the key "line" that audioVar names.
        /// </summary>
        private readonly AudioClip _line = AudioClip.Create("line", 800, 1, 8000, false);
        /// <summary>
        /// Gets one entry per OnRecognitionSuccess call, so its count tells the tests how many
        /// attempts the recogniser has answered.
        /// </summary>
        private readonly List<List<QasarResult>> _replies = new List<List<QasarResult>>();
        /// <summary>
        /// The actor's ObjectID "guest" and the text key "greet" match the resource and dictionary
        /// entry the constructor registers. A perfect answer would be worth maxScore 10.
        /// </summary>
        private readonly ASRMinigame _asr = new ASRMinigame
        {
            maxScore = 10, Actor = { ObjectID = "guest" }, audioVar = { resourceKey = "line" }, textVar = { resourceKey = "greet" }
        };
        private bool _finished;

        public ASRMinigameTests()
        {
            Microphone.Device = "Headset";
            App.Instance.SpidInfo = new SpidInfoResponse { serverInfo = { qasarHost = "127.0.0.1:" + _server.SpeechPort } };
            // UI-Game loaded beside the game as the navigation service does, its HUD with a button in the right grid.
            SceneManager.RegisterScene(GameUIScene.UnitySceneName, typeof(GameUIScene));
            SceneManager.LoadScene(GameUIScene.UnitySceneName, LoadSceneMode.Additive);
            var gameUI = UnityEngine.Object.FindObjectOfType<GameUIScene>();
            Prefab.Get<List<ApplicationScene>>(NavigationService.Instance, "_loadedScenes").Add(gameUI);
            Prefab.Get<GameObject>(gameUI.gameHUD, "_mentorButton").transform.parent = Prefab.Get<UIGrid>(gameUI.gameHUD, "_gridRight").transform;
            LobbyWidgetTests.SystemMessageBox();
            Prefab.Make<PlayerController>();
            // The dialogue panel prefab: a typewriter on its text, a widget on its legend button.
            var panel = Prefab.Make<DialogueWidget>(w =>
            {
                Prefab.Get<UILabel>(w, "_textLabel").gameObject.AddComponent<TypewriterEffect>();
                Prefab.Get<GameObject>(w, "_legendButton").AddComponent<UIWidget>();
            });
            // The panel stays inactive because it serves as the _widgetPref template that the
            // controller below is given.
            panel.gameObject.SetActive(false);
            Prefab.Make<DialogueWidgetController>(c => Prefab.Set(c, "_widgetPref", panel.gameObject));
            var guest = Prefab.Make<GameObjectBehaviour>();
            // The actor gets a "head" child carrying Salsa3D lip-sync before the whole object is
            // registered as resource "guest".
            new GameObject("head").AddComponent<Salsa3D>().transform.parent = guest.transform;
            ResourceManager.Instance.RegisterResource(Resource.CreateResource("guest", guest.gameObject));
            ResourceManager.Instance.RegisterResource(Resource.CreateResource("line", _line));
            LocalizationManager.Instance.UpdateDictionary("en_US", "lesson", new Dictionary<string, string> { { "greet", "Good morning, sir!" } }, true);
            LocalizationManager.Instance.UpdateCurrentSet("en_US", new List<string>());
        }

        public override void Dispose()
        {
            // Teardown runs in reverse of setup: the device is cleared, then the server is
            // stopped, then the base world is torn down.
            Microphone.Device = null;
            _server.Dispose();
            base.Dispose();
        }

        /// <summary>Starts a lesson whose scenario is the minigame, and listens to the replies its recogniser gets.</summary>
        private LessonBehaviour Start()
        {
            var lesson = new GameObject("lesson").AddComponent<LessonBehaviour>();
            // One frame lets the new LessonBehaviour start before its scenario is assigned and
            // started.
            Frames(1);
            lesson.scenario = _asr;
            lesson.OnScenarioFinished += (s, e) => _finished = true;
            lesson.StartScenario();
            // This subscribes after StartScenario, and each results list the recogniser reports is
            // appended to _replies.
            UnityEngine.Object.FindObjectOfType<AudioRecognitionManager>().OnRecognitionSuccess += results => _replies.Add(results);
            return lesson;
        }

        /// <summary>Runs frames (the prompt, then the ten seconds of recording) until the condition holds.</summary>
        private static void Until(Func<bool> done)
        {
            // Each pass sleeps 1 ms of real time and steps 0.1 s of game time, for at most 2000
            // passes (200 s of game time). The closing assert fails the test if the condition
            // never held.
            for (int i = 0; i < 2000 && !done(); i++)
            {
                Thread.Sleep(1);
                EngineLoop.Step(0.1f);
            }
            Assert.True(done());
        }

        [Fact]
        public void ASilentAttemptIsAskedAgainAndASecondEndsTheMinigameWithNoScore()
        {
            var box = SystemUIScene.AppMessageBox;
            Start();

            // The first silent attempt leaves the minigame running and asks the player to speak
            // again. Pressing OK starts the second recording.
            Until(() => _replies.Count == 1);
            Assert.True(_asr.IsRunning);
            Assert.Equal(CommonLocalization.SpeakAgain, box.TtlText);
            box.OkBtnClick();
            Until(() => _replies.Count == 2);
            // After the second silent attempt the box reports that speech could not be recognised,
            // and its OK ends the minigame.
            Assert.Equal(CommonLocalization.UnableRecognizeMsg, box.TtlText);
            box.OkBtnClick();
            Frames(2);

            // Both replies carry a first result whose totalScore lies in 0..19, yet the minigame's
            // Score stays 0.
            Assert.All(_replies, r => Assert.InRange(int.Parse(r[0].totalScore), 0, 19));
            Assert.Equal(0, _asr.Score);
            Assert.True(_finished);
        }

        [Fact]
        public void StoppedWhileRecordingTheMinigameEndsTheRecordingAndGivesTheSoundBack()
        {
            var audio = App.Instance.AudioManager;
            Start();

            // An empty device name is passed, and the wait lasts until the prompt has played and
            // recording has begun.
            Until(() => Microphone.IsRecording(string.Empty));
            Assert.True(audio.MusicChannel.Source.mute);
            // Finishing wrong while the microphone is recording must stop the recording and unmute
            // both the music and sound channels.
            _asr.OnDebugFinishWrong();
            Frames(2);

            Assert.False(Microphone.IsRecording(string.Empty));
            Assert.False(audio.MusicChannel.Source.mute);
            Assert.False(audio.SoundChannel.Source.mute);
            Assert.True(_finished);
        }

        [Fact]
        public void ARefusedConnectionOffersRetryAndContinueEndsWithNoScore()
        {
            // Listening on port 0 lets the system pick a free port. Stopping the listener right
            // away leaves that port closed, so the minigame's connection to it is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            App.Instance.SpidInfo.serverInfo.qasarHost = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var box = SystemUIScene.AppMessageBox;
            Start();

            Until(() => box.Active);
            Assert.Equal(CommonLocalization.Retry, box.OkText);
            // Cancel is the continue choice next to Retry. It ends the minigame with no replies
            // and a score of 0.
            box.CancelBtnClick();
            Frames(2);

            Assert.Empty(_replies);
            Assert.Equal(0, _asr.Score);
            Assert.True(_finished);
        }
    }
}
