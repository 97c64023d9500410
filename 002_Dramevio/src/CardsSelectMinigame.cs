/*
 * Shows a set of picture cards, shuffled after their textures are packed into a runtime atlas, and
 * scores clicks on correct cards. Each correct card adds an equal share of maxScore once, however
 * often it is clicked. When the number of cards flagged IsDone equals the number of correct cards,
 * the widget animates the cards back and the minigame stops. OnMinigameStop hides the widget and
 * destroys the atlas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;

[Name("CardsSelect")]
[Category("Minigames/Basic")]
public class CardsSelectMinigame : Minigame
{
	private const string _ATLAS_NAME = "Dynamic Cards Atlas";

	public string backSpriteKey;

	public LocalizedStringVar titleVar = new LocalizedStringVar();

	public List<CardsSelectAnswer> Answers = new List<CardsSelectAnswer>();

	private CardsSelectWidget _cardsSelectWidget;

	private UIAtlas _atlas;

	private readonly HashSet<CardsSelectAnswer> _scoredAnswers = new HashSet<CardsSelectAnswer>();

	protected override void OnMinigameInit()
	{
		var widgetController = FindObjectOfType<CardsSelectWidgetController>();
		_cardsSelectWidget = widgetController.ShowInstance() as CardsSelectWidget;
		_atlas = NGUIAtlasUtils.CreateAtlas(_ATLAS_NAME);
		// The atlas is built from the answers in their serialized order; Shuffle only reorders the
		// list that is handed to the widget afterwards.
		NGUIAtlasUtils.SetupAtlas(_ATLAS_NAME, _atlas, Answers.Select(ans => ans.TextureKey.Texture).ToArray());
		Answers.Shuffle();
		_cardsSelectWidget.Init(Answers, titleVar.Value, backSpriteKey, _atlas, CardsSelectWidget_OnCardClick);
	}

	protected override void OnMinigameStart()
	{
		CoroutinesManager.Async(_cardsSelectWidget.AnimateForward(Answers.Count()));
	}

	private void CardsSelectWidget_OnCardClick(CardsSelectAnswer answer)
	{
		var rightAnswersCount = Answers.Count(x => x.IsRight);
		// HashSet.Add returns false for an answer already scored, so repeat clicks add 0. The
		// share uses integer division: maxScore 100 with 3 correct cards gives 33 each, 99 in
		// total. rightAnswersCount is at least 1 here, because the division only runs for a
		// correct answer.
		Score += answer.IsRight && _scoredAnswers.Add(answer) ? maxScore/rightAnswersCount : 0;

		if (rightAnswersCount == Answers.Count(x => x.IsDone))
		{
			CoroutinesManager.Async(_cardsSelectWidget.AnimateReverse(Answers.Count, () => { Stop(); }));
		}
	}

	protected override void OnMinigameStop()
	{
		_cardsSelectWidget.Hide();
		Destroy(_atlas);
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

	[Serializable]
	public class CardsSelectAnswer
	{
		public Texture2DResourceVar TextureKey;

		public bool IsRight;

		private bool _isDone;

		/// <summary>
		/// Runtime-only flag, kept out of JSON serialization.
		/// </summary>
		[JsonIgnore]
		public bool IsDone
		{
			get { return _isDone; }
			set { _isDone = value; }
		}
	}
}
