/*
 * Turns four percentage strings into a stacked bar: each label shows its value with a "%" suffix,
 * and each sprite's fill is the running total up to that category. Layered sprites therefore show
 * each category as the band beyond the one before it, with poor covering the rest.
 */
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    public class DashboardSpeaking : MonoBehaviour
    {
        [SerializeField]
        private UILabel _totalTimesLabel;

        [Header("Good")]
        [SerializeField]
        private UILabel _goodLabel;

        [SerializeField]
        private UISprite _goodSprite;

        [Header("Moderate")]
        [SerializeField]
        private UILabel _moderateLabel;

        [SerializeField]
        private UISprite _moderateSprite;

        [Header("Fair")]
        [SerializeField]
        private UILabel _fairLabel;

        [SerializeField]
        private UISprite _fairSprite;

        [Header("Poor")]
        [SerializeField]
        private UILabel _poorLabel;

        [SerializeField]
        private UISprite _poorSprite;

        /// <summary>
        /// The good, moderate and fair values must be numeric text, since float.Parse throws on
        /// anything else; poor is only displayed and never parsed.
        /// </summary>
        public void Setup(string totalTimes, string good, string moderate, string fair, string poor)
        {
            _totalTimesLabel.text = totalTimes;
            _goodLabel.text       = good + "%";
            float goodFill        = float.Parse(good);
            _goodSprite.fillAmount = goodFill / 100;

            _moderateLabel.text = moderate + "%";
            float moderateFill  = float.Parse(moderate);
            // Fills add up in order. For example, good 40, moderate 30 and fair 20 give fills of
            // 0.4, 0.7 and 0.9.
            _moderateSprite.fillAmount = (goodFill + moderateFill) / 100;

            _fairLabel.text = fair + "%";
            float fairFill  = float.Parse(fair);
            _fairSprite.fillAmount = (goodFill + moderateFill + fairFill) / 100;

            _poorLabel.text      = poor + "%";
            // Poor is always drawn full, so whatever the first three fills leave uncovered appears
            // as the poor band, even if the four values do not add up to 100.
            _poorSprite.fillAmount = 1;
        }
    }
}
