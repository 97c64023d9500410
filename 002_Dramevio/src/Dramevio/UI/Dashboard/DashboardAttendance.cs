/*
 * Fills the attendance dashboard: Setup writes the overall and average labels and three
 * label-and-slider pairs, for study time, learning days and frequency, in one call.
 */
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
	public class DashboardAttendance : MonoBehaviour
	{		
		#region Fields

		[Header ("Main panel")]
		[SerializeField]
		private UILabel _overall = null;

		[SerializeField]
		private UILabel _average = null;

		[Header ("Study time panel")]
		[SerializeField]
		private UILabel _totalStudyingTime = null;

		[SerializeField]
		private UISlider _totalStudyingSlider = null;

		[Header ("Learning period panel")]
		[SerializeField]
		private UILabel _learningDays = null;

		[SerializeField]
		private UISlider _learningDaysSlider = null;

		[Header ("Frequency panel")]
		[SerializeField]
		private UILabel _frequency = null;

		[SerializeField]
		private UISlider _frequencySlider = null;

		#endregion        

		/// <summary>
		/// Every serialized reference must be set in the Inspector, since each defaults to null and
		/// is dereferenced here. Slider values are passed through unchanged, with no clamping or
		/// scaling.
		/// </summary>
		public void Setup(string overall, 
		                  string average, 
		                   string studyTimeText, 
		                   float studyValue,
		                   string learningDaysText,
		                   float learningValue,
		                   string frequencyText,
		                   float frequencyValue)
		{
			_overall.text			= overall;
			_average.text			= average;
			
			_totalStudyingTime.text	= studyTimeText;
			_totalStudyingSlider.value	= studyValue;
			
			_learningDays.text		= learningDaysText;
			_learningDaysSlider.value	= learningValue;
			
			_frequency.text			= frequencyText;
			_frequencySlider.value	= frequencyValue;
		}
	}
}
