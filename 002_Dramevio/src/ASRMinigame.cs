/*
 * Runs a speak-along exercise. The actor's line plays, with SALSA lipsync when the actor has it;
 * then the microphone records the player, and the clip goes to a recognition server. The per-word
 * results are written back into the dialogue text in grade colours. Control moves through the
 * nested AsrState: each change of its State raises OnStateChanged, which updates the widget and
 * starts the coroutine for the next step, and that coroutine's callback (Record, SendRecorded or
 * ChooseAction) sets the state after it. Music and sound are muted while recording or playing
 * back, and their earlier mute flags are kept in fields and restored when those steps end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Dramevio.ASR;
using Dramevio.Common.Localization;
using Dramevio.Common.Tasks;
using Dramevio.Core;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;
using CrazyMinnow.SALSA;

[Name("ASR")]
[Category("Minigames/Basic")]
public class ASRMinigame : Minigame
{
	/// <summary>
	/// A total or per-word score below this on the server's 0–100 scale counts as a failed attempt;
	/// ProcessResult multiplies scores by 0.01 to turn them into a fraction.
	/// </summary>
	private const int _MIN_ACCEPTABLE_QUASAR_SCORE = 20;

	/// <summary>
	/// Widget mic volume above this counts as speech and resets the silence counter.
	/// </summary>
	private const float _SILENCE_THRESHOLD_VOLUME = 0.15f;

	/// <summary>
	/// Seconds of continuous silence after speech that end the recording early.
	/// </summary>
	private const float _SILENCE_LENGTH_TO_STOP = 1f;

	/// <summary>
	/// Added to the clip length before recording starts, and also the bound that _recordingTime
	/// must exceed before silence detection runs.
	/// </summary>
	private const float _PERIOD_FROM_START_IGNORED_BY_SILENCE_DETECTION = .5f;

	[SerializeField]
	private AudioClip _dialogueAudio;

	[SerializeField]
	private string _dialogueText;

	private AudioRecognitionManager _recordAudioManager;

	private AsrState _dialogState;

	private DialogueWidget _dialogueWidget;

	/// <summary>
	/// Maps each localized grade label to an NGUI colour tag; the tags are spliced into the
	/// dialogue text and also parsed by HexToColor for the widget's grade legend.
	/// </summary>
	private Dictionary<string, string> _gradeColors;

	private AudioClip _lastRecordedClip;

	/// <summary>
	/// Mute state of the music channel saved by Record or Playback, so that SendRecorded,
	/// ChooseAction or Stop can put it back as it was.
	/// </summary>
	private bool _musicMute;

	private bool _soundMute;

	/// <summary>
	/// Starts at -recordingTimeout so that, with a 10 s timeout, 11 s of silence would be needed
	/// before any speech; the 10 s timer ends first. Speech resets it to 0, and then 1 s of silence
	/// triggers SendRecorded.
	/// </summary>
	private float _timeSinceLastPositiveVolume;

	private float _playTimeRemaining;

	private float _recordingTime;

	private float _playbackTimeRemaining;

	private Coroutine _playbackCoroutine;

	private Coroutine _recordCoroutine;

	private Coroutine _playCoroutine;

	/// <summary>
	/// Counts down on each rejected recognition; Retry and OnMinigameStart reset it to
	/// maxRetryAttempts.
	/// </summary>
	private int _retryAttemptsLeft;

	public GameObjectSceneVar Actor = new GameObjectSceneVar();

	public AudioResourceVar audioVar = new AudioResourceVar();

	public int maxRetryAttempts = 2;

	public int recordingTimeout = 10;

	public LocalizedStringVar textVar = new LocalizedStringVar();

	public string grammar = string.Empty;

	protected override void OnMinigameInit()
	{
		// The recognition manager lives on its own GameObject, created here and destroyed in
		// OnMinigameStop.
		var recordAudioManagerGameObject = new GameObject("AudioRecognitionManager");
		_recordAudioManager = recordAudioManagerGameObject.AddComponent<AudioRecognitionManager>();
		_recordAudioManager.SetQasarHost(App.Instance.SpidInfo.serverInfo.qasarHost);

		_dialogState = new AsrState(AsrState.ActionState.NONE);
		_gradeColors = new Dictionary<string, string>()
		{
			{ CommonLocalization.DlgExcellent, "[48ad23]" },
			{ CommonLocalization.DlgGood, "[ff9102]" },
			{ CommonLocalization.DlgFair, "[35380a]" },
			{ CommonLocalization.DlgPoor, "[ff0707]" },
		};
	}

	protected override void OnMinigameStart()
	{
		// These handlers are removed again in OnMinigameStop, so a restarted minigame does not get
		// duplicate callbacks.
		_recordAudioManager.OnRecognitionSuccess += recordAudioManager_OnRecognitionSuccess;
		_recordAudioManager.OnRecognitionFailure += recordAudioManager_OnRecognitionFailure;

		var gameScene = UnitySingleton<AppNavigationService.NavigationService>.Instance.GetLoadedScene<GameUIScene>();

		if (gameScene)
		{
			gameScene.gameHUD.SetButtonActive(HudButton.Video, false);
		}

		// Places the recognition manager where the player's camera is.
		_recordAudioManager.transform.position = GameController.Instance.CurrentPlayer.CameraTransform.position;

		_dialogueAudio = audioVar.Value;
		_dialogueText = textVar.Value;

		DialogueWidgetController controller = FindObjectOfType<DialogueWidgetController>();
		_dialogueWidget = controller.ShowInstance() as DialogueWidget;
		_retryAttemptsLeft = maxRetryAttempts;
		var grades = new KeyValuePair<Color, string>[] {
			new KeyValuePair<Color, string>(HexToColor(_gradeColors[CommonLocalization.DlgExcellent]), CommonLocalization.DlgExcellent),
			new KeyValuePair<Color, string>(HexToColor(_gradeColors[CommonLocalization.DlgGood]), CommonLocalization.DlgGood),
			new KeyValuePair<Color, string>(HexToColor(_gradeColors[CommonLocalization.DlgFair]), CommonLocalization.DlgFair),
			new KeyValuePair<Color, string>(HexToColor(_gradeColors[CommonLocalization.DlgPoor]), CommonLocalization.DlgPoor),
		};
		// The widget's buttons call back into this class: send now, submit, play back, retry, and
		// stop playback.
		_dialogueWidget.Show(SendRecorded, Submit, Playback, Retry, StopPlayback, grades);
		// Subscribed before Play so that the PLAYING transition Play makes reaches OnStateChanged
		// and starts the play timer.
		_dialogState.OnStateChanged += OnStateChanged;

		Play();
	}

	/// <summary>
	/// Tears down whatever the current state has running before the base Stop: lipsync and the play
	/// timer, the recording with its mute restore, or the playback.
	/// </summary>
	public override void Stop(bool immediate = false)
	{
		if (_dialogState.State == AsrState.ActionState.PLAYING)
		{
			if (Actor.GOBehaviour)
			{
				Salsa3D s3d = Actor.GOBehaviour.GetComponentInChildren<Salsa3D>();
				if (s3d != null)
				{
					s3d.Stop();
				}
			}

			if (_playCoroutine != null)
			{
				UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_playCoroutine);
			}
		}
            
		if (_dialogState.State == AsrState.ActionState.RECORDING && _recordCoroutine != null)
		{
			UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_recordCoroutine);
			App.Instance.AudioManager.MusicChannel.Source.mute = _musicMute;
			App.Instance.AudioManager.SoundChannel.Source.mute = _soundMute;
			_recordAudioManager.StopRecording();
		}

		if (_dialogState.State == AsrState.ActionState.PLAYBACK)
		{
			StopPlayback();
		}

		base.Stop(immediate);
	}

	protected override void OnMinigameStop()
	{
		_dialogueWidget.Hide();
		var gameScene = UnitySingleton<AppNavigationService.NavigationService>.Instance.GetLoadedScene<GameUIScene>();
		if (gameScene)
		{
			gameScene.gameHUD.SetButtonActive(HudButton.Video, true);
		}
		_recordAudioManager.OnRecognitionSuccess -= recordAudioManager_OnRecognitionSuccess;
		_recordAudioManager.OnRecognitionFailure -= recordAudioManager_OnRecognitionFailure;
		_dialogState.OnStateChanged -= OnStateChanged;
		Destroy(_recordAudioManager.gameObject);
	}

	public override void OnDebugFinishRight()
	{
		Score = maxScore;
		Stop();
	}

	public override void OnDebugFinishWrong()
	{
		Score = 0;
		Stop();
	}

	/// <summary>
	/// Drives the step sequence: each state sets the widget mode, and PLAYING, RECORDING and
	/// PLAYBACK also start the timer whose callback moves to the next state.
	/// </summary>
	private void OnStateChanged(AsrState.ActionState newState)
	{
		switch (newState)
		{
			case AsrState.ActionState.PLAYING:
				_dialogueWidget.SetState(DialogueState.Listen);

				// Waits for the clip plus half a second, then Record begins.
				_playCoroutine = UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CTimer(
						_playTimeRemaining + _PERIOD_FROM_START_IGNORED_BY_SILENCE_DETECTION, Record
				));
				break;

			case AsrState.ActionState.RECORDING:
				_dialogueWidget.SetState(DialogueState.Speak);
				_timeSinceLastPositiveVolume = -recordingTimeout;
				_recordCoroutine = UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(
						CTimer(_recordingTime,
								SendRecorded,
								value =>
								{
									// value is the time remaining, so Progress falls from 1
									// towards 0 over the timeout; for example, 5 s left of 10
									// gives 0.5.
									_dialogueWidget.Progress = value/recordingTimeout;
									_dialogueWidget.MicVolume = _recordAudioManager.UpdateMicVolume();

									// _recordingTime is set to recordingTimeout in Record, and
									// this per-frame callback only runs silence detection while it
									// is above half a second.
									if (_recordingTime > _PERIOD_FROM_START_IGNORED_BY_SILENCE_DETECTION)
									{
										if (_dialogueWidget.MicVolume > _SILENCE_THRESHOLD_VOLUME)
										{
											_timeSinceLastPositiveVolume = 0;
										}
										else
										{
											_timeSinceLastPositiveVolume += Time.deltaTime;
										}

										if (_timeSinceLastPositiveVolume > _SILENCE_LENGTH_TO_STOP)
										{
											SendRecorded();
										}
									}
								}
						));
				break;

			case AsrState.ActionState.SENDING:
				_dialogueWidget.SetState(DialogueState.Idle);
				break;

			case AsrState.ActionState.IDLE:
				_dialogueWidget.SetState(DialogueState.Idle);
				break;

			case AsrState.ActionState.CHOOSE_ACTION:
				_dialogueWidget.SetState(DialogueState.ChooseAction);
				// ChooseAction sets CHOOSE_ACTION again, which the State setter ignores as
				// unchanged, so this re-entry ends after one call while still restoring the mute
				// flags.
				ChooseAction();
				break;

			case AsrState.ActionState.PLAYBACK:
				_dialogueWidget.SetState(DialogueState.Playback);
				_playbackCoroutine = UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(
						CTimer(_playbackTimeRemaining, ChooseAction));
				break;

			case AsrState.ActionState.NONE:
				break;
		}
	}

	private delegate void FloatCallbackHandler(float value);

	/// <summary>
	/// Counts timer down by frame time, calling everyFrameCallback with the remaining seconds each
	/// frame, and then callback. A negative timer skips the loop, so callback runs at once when the
	/// coroutine starts.
	/// </summary>
	private IEnumerator CTimer(float timer, Action callback, FloatCallbackHandler everyFrameCallback = null)
	{
		while (timer >= 0)
		{
			if (everyFrameCallback != null)
			{
				everyFrameCallback(timer);
			}
			yield return null;
			timer -= Time.deltaTime;
		}

		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// The first result's wordTag carries the server error codes. A null or empty list sets Score
	/// to 0 but is not treated as an error, so it goes straight to ChooseAction.
	/// </summary>
	private void recordAudioManager_OnRecognitionSuccess(List<QasarResult> results)
	{
		bool error = false;
		if (results != null && results.Count != 0)
		{
			string gottenTag = results[0].wordTag;
			if (gottenTag.Equals("ERROR_GRAMMAR_COMPILATION") || gottenTag.Equals("ERROR_REC_REJECTED") ||
					gottenTag.Equals("ERROR_AUDIO_BROKEN"))
			{
				error = true;
				Score = 0;
			}
			else if (!ProcessResult(results))
			{
				error = true;
			}
		}
		else
		{
			Score = 0;
		}

		if (error)
		{
			// With maxRetryAttempts 2, the first error leaves 1 and replays the line; the second
			// leaves 0 and ends the minigame.
			_retryAttemptsLeft -= 1;
			if (_retryAttemptsLeft > 0)
			{
				OnRecognitionError();
			}
			else
			{
				OnRetryAttemtsOut();
			}
		}
		else
		{
			ChooseAction();
		}
	}

	private void recordAudioManager_OnRecognitionFailure(List<QasarResult> results)
	{
		Debug.Log("recordAudioManager_OnRecognitionFailure");
		// Retry replays the line without touching _retryAttemptsLeft; Continue ends the minigame
		// with a zero score.
		SystemUIScene.AppMessageBox.Show(HandledNetError(), CommonLocalization.Retry, Play,
				CommonLocalization.Continue, () =>
				{
					Score = 0;
					Stop();
				});
	}

	private void OnRecognitionError()
	{
		SystemUIScene.AppMessageBox.Show(CommonLocalization.SpeakAgain, CommonLocalization.Ok, Play);
	}

	private void OnRetryAttemtsOut()
	{
		SystemUIScene.AppMessageBox.Show(CommonLocalization.UnableRecognizeMsg, CommonLocalization.Ok, () =>
		{
			  Stop();
		});
	}

	private string HandledNetError()
	{
		Debug.Log("Network is " + AppSettings.NetworkReachable);
		if (!AppSettings.NetworkReachable)
		{
			return CommonLocalization.NetworkNeedConnection;
		}

		return CommonLocalization.NetworkError;
	}

	/// <summary>
	/// Rejects the attempt when the overall score (first result) is below the minimum. Otherwise it
	/// sets Score as a share of maxScore, truncated: maxScore 100 and a total of 73.5 give 73.
	/// </summary>
	private bool ProcessResult(List<QasarResult> qasarResult)
	{
		float totalScore = 0;
		// An unparseable total stays 0 and so fails the minimum check.
		float.TryParse(qasarResult[0].totalScore, out totalScore);
		if (totalScore < _MIN_ACCEPTABLE_QUASAR_SCORE)
		{
			return false;
		}
		else
		{
			Score = (int) (maxScore*totalScore*0.01f);

			var wordMap = new Dictionary<string, Dictionary<string, string>>();
			if (!string.IsNullOrEmpty(grammar))
			{
				wordMap = GetWordMap(grammar);
			}
			_dialogueWidget.DialogueText = QasarResultToColoredText(qasarResult, _dialogueText, wordMap);
		}
		return true;
	}

	/// <summary>
	/// Walks the phrase's space-separated words in step with the result list from index 1. A plain
	/// word takes one result entry; a word in wordMap takes one entry per alternative and keeps the
	/// best matching score. Each word is then wrapped in its grade colour tag and the NGUI "[-]"
	/// close tag.
	/// </summary>
	private string QasarResultToColoredText(List<QasarResult> qasarResult, string phrase,
			Dictionary<string, Dictionary<string, string>> wordMap)
	{
		string[] words = phrase.Split(' ');

		List<string> coloredWords = new List<string>();
		int qasarResIndex = 1; // first element is entire phrase
		for (int i = 0; i < words.Length; i++)
		{
			// Both the wordMap keys and the comparison with the result's phrase use this
			// normalized form, while the output keeps the original word.
			string qasarWord = AudioRecognitionManager.Normalize(words[i]);

			if (wordMap.ContainsKey(qasarWord))
			{
				Debug.Log("<color=cyan>Word " + qasarWord + " using next grammar</color>");
				float bestScore = float.MinValue;

				// Each alternative takes the next result entry. A mismatch counts as a zero
				// score for that alternative.
				foreach (var w in wordMap[qasarWord].Values)
				{
					QasarResult res = qasarResult[qasarResIndex];
					if (res.phrase.Equals(w))
					{
						float curScore = 0;
						float.TryParse(res.totalScore, out curScore);
						if (curScore > bestScore)
						{
							bestScore = curScore;
						}
					}
					else
					{
						// A mismatch lifts bestScore from float.MinValue to at least 0, so a word
						// whose alternatives all mismatch ends at 0.
						bestScore = Math.Max(bestScore, 0);
						Debug.LogError("Could not find \"" + words[i] + "\" in the qasar result.");
					}
					qasarResIndex++;
				}

				// If no alternative matched, bestScore is 0 and the word is graded from a zero
				// score.
				coloredWords.Add(GetColorCodeFromWordScore(bestScore*0.01f));
			}
			else
			{
				QasarResult res = qasarResult[qasarResIndex];
				float curScore = 0;
				float.TryParse(res.totalScore, out curScore);

				if (res.phrase.Equals(qasarWord))
				{
					coloredWords.Add(GetColorCodeFromWordScore(curScore*0.01f));
				}
				else
				{
					coloredWords.Add(GetColorCodeFromWordScore(0));
					Debug.LogError("Could not find \"" + words[i] + "\" in the qasar result.");
				}
				qasarResIndex++;
			}
		}
		string dialogueText = string.Empty;

		for (int i = 0; i < words.Length; i++)
		{
			if (i > 0)
			{
				dialogueText += " ";
			}
			// A word scored 0.95 under Excellent becomes "[48ad23]word[-]".
			dialogueText += coloredWords[i] + words[i] + "[-]";
		}

		return dialogueText;
	}

	/// <summary>
	/// Parses grammar groups written as "[key,value key,value]". The keys of a group are joined
	/// into one lowercase map key, and each key maps to its value; "[a,x b,y]" gives map["ab"] =
	/// {a:x, b:y}. Each group is replaced in the working text by its joined keys, which ends the
	/// loop once no '[' remains. Duplicate keys make Dictionary.Add throw.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> GetWordMap(string text)
	{
		var wordMap = new Dictionary<string, Dictionary<string, string>>();
		while (text.IndexOf('[') != -1)
		{
			string originalWord = string.Empty;
			var dict = new Dictionary<string, string>();
			int startIndex = text.IndexOf('[');
			int endIndex = text.IndexOf(']');
			int startOpenList = startIndex + 1;
			int endOpenList = endIndex;
			int substringLength = endOpenList - startOpenList;
			string alternativeWords = text.Substring(startOpenList, substringLength);
			string[] keyValuePairs = alternativeWords.Split(' ');
			int i = 0;
			// Stops one token short; the check after the loop adds the last token.
			for (; i < keyValuePairs.Length - 1; i++)
			{
				string[] keyValue = keyValuePairs[i].Split(',');
				originalWord += keyValue[0];
				dict.Add(keyValue[0], keyValue[1]);
			}
			if (i != keyValuePairs.Length)
			{
				string[] keyValue = keyValuePairs[i].Split(',');
				originalWord += keyValue[0];
				dict.Add(keyValue[0], keyValue[1]);
			}
			wordMap.Add(originalWord.ToLower(), dict);
			text = text.Replace("[" + alternativeWords + "]", originalWord);
		}
		return wordMap;
	}

	/// <summary>
	/// Checks the lesson's cutouts from highest to lowest, and the first one met wins. With perfect
	/// 0.9 and good 0.7, a score of 0.8 gets the Good colour; anything under normal gets Poor.
	/// </summary>
	private string GetColorCodeFromWordScore(float wordScore)
	{
		if (wordScore >= LessonBehaviour.Current.gradeCutouts.perfect)
		{
			return _gradeColors[CommonLocalization.DlgExcellent];
		}
		if (wordScore >= LessonBehaviour.Current.gradeCutouts.good)
		{
			return _gradeColors[CommonLocalization.DlgGood];
		}
		if (wordScore >= LessonBehaviour.Current.gradeCutouts.normal)
		{
			return _gradeColors[CommonLocalization.DlgFair];
		}
		return _gradeColors[CommonLocalization.DlgPoor];
	}

	/// <summary>
	/// Strips bracket, "0x" and "#" wrappers and reads RRGGBB with an optional AA, defaulting alpha
	/// to 255. "[48ad23]" becomes r 72, g 173, b 35.
	/// </summary>
	private static Color HexToColor(string hex)
	{
		hex = hex.Replace("[", string.Empty);
		hex = hex.Replace("]", string.Empty);
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("#", string.Empty);
		byte a = 255;
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		if (hex.Length == 8)
		{
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		}
		return new Color32(r, g, b, a);
	}

	private void Play()
	{
		_dialogueWidget.DialogueText = _dialogueText;
		// Feeds the PLAYING timer, so _dialogueAudio must be set before Play runs.
		_playTimeRemaining = _dialogueAudio.length;
		if (Actor.GOBehaviour)
		{
			Salsa3D s3d = Actor.GOBehaviour.GetComponentInChildren<Salsa3D>();
			if (s3d != null)
			{
				s3d.Stop();
				s3d.SetAudioClip(_dialogueAudio);
				s3d.Play();
			}
			else
			{
				Debug.LogWarning(Actor.GOBehaviour.name + " has no salsa for lipsync");
			}
		}

		_dialogState.State = AsrState.ActionState.PLAYING;
	}

	/// <summary>
	/// Saves the current mute flags before forcing mute, so the player's own settings come back
	/// when recording ends.
	/// </summary>
	private void Record()
	{
		var music = App.Instance.AudioManager.MusicChannel.Source;
		var sound = App.Instance.AudioManager.SoundChannel.Source;
		_musicMute = music.mute;
		_soundMute = sound.mute;
		music.mute = true;
		sound.mute = true;

		_recordingTime = recordingTimeout;
		_recordAudioManager.StartRecording(recordingTimeout);
		_dialogState.State = AsrState.ActionState.RECORDING;
	}

	/// <summary>
	/// Ends recording from the timer, from silence detection or from the widget's send button. It
	/// restores audio and sends the clip with the grammar when one is set, otherwise with the
	/// dialogue text. If no clip came back, it sends the dialogue's own audio instead.
	/// </summary>
	private void SendRecorded()
	{
		UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_recordCoroutine);

		var music = App.Instance.AudioManager.MusicChannel.Source;
		var sound = App.Instance.AudioManager.SoundChannel.Source;
		music.mute = _musicMute;
		sound.mute = _soundMute;

		_lastRecordedClip = _recordAudioManager.StopRecording();

		if (_lastRecordedClip)
		{
			if (string.IsNullOrEmpty(grammar))
			{
				_recordAudioManager.SendAudioAsync(_dialogueText, _lastRecordedClip, "en_US");
			}
			else
			{
				_recordAudioManager.SendAudioAsync(grammar, _lastRecordedClip, "en_US");
			}
		}
		else
		{
			_recordAudioManager.SendAudioAsync(_dialogueText, _dialogueAudio, "en_US");
		}
		_dialogState.State = AsrState.ActionState.SENDING;
	}

	/// <summary>
	/// A fresh retry from the widget restores the full attempt count before replaying the line.
	/// </summary>
	private void Retry()
	{
		_retryAttemptsLeft = maxRetryAttempts;
		Play();
	}

	/// <summary>
	/// Does nothing until a recording exists. When the PLAYBACK timer ends, it calls ChooseAction,
	/// which restores the mute flags saved here.
	/// </summary>
	private void Playback()
	{
		if (_lastRecordedClip != null)
		{
			var music = App.Instance.AudioManager.MusicChannel.Source;
			var sound = App.Instance.AudioManager.SoundChannel.Source;
			_musicMute = music.mute;
			_soundMute = sound.mute;
			music.mute = true;
			sound.mute = true;

			_playbackTimeRemaining = _lastRecordedClip.length;

			App.Instance.AudioManager.VoiceChannel.Stop(true);
			App.Instance.AudioManager.VoiceChannel.Play(_lastRecordedClip, false);

			_dialogState.State = AsrState.ActionState.PLAYBACK;
		}
	}

	/// <summary>
	/// Only acts mid-playback. Setting _playbackTimeRemaining to 0 makes a second call do nothing.
	/// </summary>
	private void StopPlayback()
	{
		if (_lastRecordedClip != null && _dialogState.State == AsrState.ActionState.PLAYBACK &&
				_playbackTimeRemaining > 0)
		{
			UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_playbackCoroutine);
			App.Instance.AudioManager.VoiceChannel.Stop(true);
			_playbackTimeRemaining = 0;
			ChooseAction();
		}
	}

	private void Submit()
	{
		_dialogState.State = AsrState.ActionState.IDLE;
		Stop();
	}

	private void ChooseAction()
	{
		var music = App.Instance.AudioManager.MusicChannel.Source;
		var sound = App.Instance.AudioManager.SoundChannel.Source;
		music.mute = _musicMute;
		sound.mute = _soundMute;

		_dialogState.State = AsrState.ActionState.CHOOSE_ACTION;
	}

	/// <summary>
	/// Holds the current step; the setter raises OnStateChanged only when the value actually
	/// changes, so assigning the current state again starts no new timer.
	/// </summary>
	protected class AsrState
	{
		private ActionState _dialogueState;

		public enum ActionState
		{
			NONE,
			PLAYING,
			RECORDING,
			SENDING,
			IDLE,
			CHOOSE_ACTION,
			PLAYBACK
		}

		public AsrState()
		{
			_dialogueState = ActionState.NONE;
		}

		public AsrState(ActionState initialState)
		{
			_dialogueState = initialState;
		}

		public delegate void StateChangedHandler(ActionState newState);

		public event StateChangedHandler OnStateChanged;

		public ActionState State
		{
			get { return _dialogueState; }
			set
			{
				if (_dialogueState != value)
				{
					_dialogueState = value;
					if (OnStateChanged != null)
					{
						OnStateChanged(value);
					}
				}
			}
		}
	}
}
