/*
 * A single card in a card-choice minigame: Set stores an answer and fits its picture inside the
 * collider, Show and Hide play animator states, and a click plays a right or wrong state, marks
 * the answer done and reports it.
 */
using UnityEngine;
using System;

public class CardsSelectWidgetCard : MonoBehaviour {
	[SerializeField]
	private UISpriteExt _sprite;
	[SerializeField]
	private Animator _anim;
	[SerializeField]
	private BoxCollider _col;

	/// <summary>
	/// Starts as a no-op so the call in OnClick does not need a null check.
	/// </summary>
	public Action<CardsSelectMinigame.CardsSelectAnswer> OnCardClick = (answer) => { };

	private CardsSelectMinigame.CardsSelectAnswer _currentAnswer;


	public void Set(CardsSelectMinigame.CardsSelectAnswer answer, string backSprite, UIAtlas atlas) {
		_currentAnswer = answer;
		_sprite.spriteName = answer.TextureKey.Texture.name;
		_sprite.atlas = atlas;
		int sourceWidth = _sprite.GetAtlasSprite().width;
		int sourceHeight = _sprite.GetAtlasSprite().height;
		// Fits the sprite to the collider height, then to its width if too wide; e.g. source
		// 200x100 with collider 100x150 gives 300x150, then 100x50.
		_sprite.height = (int)_col.size.y;
		_sprite.width = (int)(_col.size.y * sourceWidth / sourceHeight);
		if (_sprite.width > _col.size.x) {
			_sprite.width = (int)_col.size.x;
			_sprite.height = (int)(_col.size.x * sourceHeight / sourceWidth);
		}
	}

	public void Show() {
		_anim.Play("show");
	}


	public void Hide() {
		_anim.Play("hide");
	}


	public void OnClick() {
		// Ignores clicks before Set has supplied an answer.
		if (_currentAnswer == null) {
			return;
		}
		if (_currentAnswer.IsRight) {
			_anim.Play("right");
		} else {
			_anim.Play("wrong");
		}
		_currentAnswer.IsDone = true;
		OnCardClick(_currentAnswer);
	}
}
