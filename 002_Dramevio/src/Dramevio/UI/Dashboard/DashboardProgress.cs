using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// The progress tab: how much of the course is learnt, the rank, and the stars got, each bar
    /// taking a value from 0 to 1.
    /// </summary>
    public class DashboardProgress : MonoBehaviour
    {
        [SerializeField] private UILabel _progressLabel;
        [SerializeField] private UISlider _progressSlider;
        [SerializeField] private UILabel _rankLabel;
        [SerializeField] private UILabel _starsLabel;
        [SerializeField] private UISlider _starsSlider;

        public void Setup(string progressText, float progressValue, int rankPlace, string starsText, float starsValue)
        {
            _progressLabel.text = progressText;
            _progressSlider.value = progressValue;
            _rankLabel.text = rankPlace.ToString();
            _starsLabel.text = starsText;
            _starsSlider.value = starsValue;
        }
    }
}
