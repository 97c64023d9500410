/*
 * Lays out answer cards for a card-pick minigame. Init fills one card per answer and hides the
 * rest. AnimateForward reveals the cards one by one and only then turns on clicks. AnimateReverse
 * locks clicks, hides the cards and then runs a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardsSelectWidget : Widget
{
    [SerializeField] private List<CardsSelectWidgetCard> _cards;
    [SerializeField] private UILabel _titleLabel;

    private const float _DELAY_SHOW_ANIMATION_TIME = 0.6f;
    private const float _DELAY_HIDE_ANIMATION_TIME = 1.0f;
    private const float _DELAY_FINISH_ANIMATION_TIME = 1.0f;
    
    public void Init(List<CardsSelectMinigame.CardsSelectAnswer> answers, string title, string backSpriteName, UIAtlas atlas, System.Action<CardsSelectMinigame.CardsSelectAnswer> clickCallback)
    {
        // This only logs; answers beyond the card count get no card.
        if(answers.Count > _cards.Count)
        {
            Debug.LogError("You've set to much answers, not anought cards");
        }
        _titleLabel.text = title;
        for (int i = 0; i < _cards.Count; ++i)
        {
            if(i >= answers.Count)
            {
                _cards[i].gameObject.SetActive(false);
                continue;
            }
            _cards[i].gameObject.SetActive(true);
            _cards[i].Set(answers[i], backSpriteName, atlas);
            // Colliders stay off until AnimateForward finishes, so no card can be picked while the
            // cards are still animating in.
            _cards[i].GetComponent<Collider>().enabled = false;
            _cards[i].OnCardClick += clickCallback;
        }
    }

    public IEnumerator AnimateForward(int answersCount)
    {
        for (int i = 0; i < answersCount; ++i)
        {
            _cards[i].Show();
            yield return new WaitForSeconds(_DELAY_SHOW_ANIMATION_TIME);
        }
        for (int i = 0; i < answersCount; ++i)
        {
            _cards[i].GetComponent<Collider>().enabled = true;
        }
    }

    public IEnumerator AnimateReverse(int answersCount, System.Action callback)
    {
        for (int i = 0; i < answersCount; ++i)
            _cards[i].GetComponent<Collider>().enabled = false;
        yield return new WaitForSeconds(_DELAY_FINISH_ANIMATION_TIME);
        for (int i = 0; i < answersCount; ++i)
        {
            // Assigning an empty handler, rather than removing one, drops every click subscriber
            // that Init added.
            _cards[i].OnCardClick = answer => { };
            _cards[i].Hide();
        }
        yield return new WaitForSeconds(_DELAY_HIDE_ANIMATION_TIME);
        // The callback runs about 2 seconds after the call: the 1.0 finish delay plus the 1.0 hide
        // delay.
        callback();
    }
}
