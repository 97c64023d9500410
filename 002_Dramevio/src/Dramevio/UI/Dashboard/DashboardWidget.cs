/*
 * Drives a dashboard screen that shows one user's summary, progress, attendance and ranking for
 * one feature, with a date range picker and tabs. Setup stores the user id, the feature id and the
 * response, picks that feature's entry and fills each panel. UpdatePackageInfo repeats the fill
 * from new data or from the stored entry. Show subscribes to the selectors and tab buttons and
 * Hide unsubscribes them, so the two must be called in pairs. Package and date changes are
 * re-raised through this class's own events so that outside code can reload, and on 4:3 screens
 * Show also resizes and moves several controls.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using BestHTTP.Extensions;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Common.Localization;

namespace Dramevio.UI.Dashboard
{
	/// <summary>
	/// Derives from Widget and overrides its Show and Hide; all scene references come from the
	/// serialized fields below.
	/// </summary>
	public class DashboardWidget : Widget
	{
		/// <summary>
		/// Signature of OnDateRangeChange; the end date passed on is the selector's raw value,
		/// which can be DateTime.MinValue even when the stored _endDate was replaced by the start
		/// date.
		/// </summary>
		public delegate void DateRangeChange(DatesFilterState state, System.DateTime startDate, System.DateTime endDate);
		public delegate void RankingFilterChange(SortRankingFilter newValue);
		/// <summary>
		/// Shared by OnFeaturesChange and OnPackageChange, carrying the newly selected id as a
		/// string.
		/// </summary>
		public delegate void StringValueChange(string newValue);

		public const string HK = "feature10Name";
		public const string FB = "feature11Name";
		public const string ALL_COURSES = "allCourses";

		/// <summary>
		/// Minutes per day used for the daily study target in SetupAttendance: 4 days of learning
		/// give a 4 × 15 = 60 minute target.
		/// </summary>
		private const int _DEFAULT_SESSION_TIME = 15;

		/// <summary>
		/// Localization keys; FormattedDate picks the singular key when a count is exactly 1 and
		/// the plural key otherwise.
		/// </summary>
		private const string _DAY = "day";
		private const string _HOUR = "hour";
		private const string _MIN = "min";
		private const string _DAYS = "days";
		private const string _HOURS = "hours";
		private const string _MINS = "mins";

		/// <summary>
		/// Localization keys joined with spaces into the label sentences built by the Setup
		/// methods.
		/// </summary>
		private const string _YOU = "you";
		private const string _YOUR = "your";
		private const string _RANK = "rank";
		private const string _BY_POINTS = "byScore";
		private const string _HAVE_EARNED = "haveEarned";
		private const string _IN_SELECTED_PERIOD = "inSelectedPeriod";
		private const string _STARS = "stars";
		private const string _OF_COURCE_LEARNT = "ofCourseLearnt";
		private const string _POINTS_GOT = "pointsGot";
		private const string _STARS_GOT = "starsGot";
		private const string _OVERALL = "overall";
		private const string _AVERAGE = "average";
		private const string _PER_DAY = "perDay";
		private const string _STUDY_TIME = "studyTime";
		private const string _BEAT = "beat";
		private const string _OF_YOUR_MATES = "ofYourClassmates";
		private const string _COMPLETED = "completed";
		private const string _OF_FULL_COURSE = "ofFullCourse";

		private const int width4on3 = 188; // tabs widht for 4:3 screen

		/// <summary>
		/// OnPackageChange fires only when the new value differs from _packageId; OnFeaturesChange
		/// forwards every value.
		/// </summary>
		public event StringValueChange OnFeaturesChange;
		public event StringValueChange OnPackageChange;
		public event DateRangeChange OnDateRangeChange;

		// BASE ELEMENTS
		[Header("Base")]
		[SerializeField] private GameObject _root;
		[SerializeField] private UILabel _dateLabel;

		// WIDGETS
		[Header("Widgets")]
		[SerializeField] private DashboardFeaturesPopup _featuresPopup;
		[SerializeField] private DashboardPackageSelector _packageSelector;
		[SerializeField] private DashboardDatesSelector _datesSelector;

		[SerializeField] private DashboardSummary _summary;
		[SerializeField] private DashboardProgress _progress;
		[SerializeField] private DashboardAttendance _attendance;
		[SerializeField] private DashboardSpeaking _speaking;
		[SerializeField] private DashboardRanking _ranking;

		// TABS
		[Header("Tabs")]
		[SerializeField] private List<DashboardTabButton> _tabObjects = new List<DashboardTabButton>(5);
		/// <summary>
		/// Content roots of the tabs; DatesSelectorClick scans them for the one that is active in
		/// the hierarchy.
		/// </summary>
		[SerializeField] private List<GameObject> _tabContentObjects = new List<GameObject>(5);
		[SerializeField] private UIGrid _topButtonsGrid;
		[SerializeField] private UIGrid _tabsGrid;

		// COLORS
		[Header("Colors Setup")]
		[SerializeField] private Color _activeColor = Color.white;
		/// <summary>
		/// The three colors are pushed into the tab buttons, the date selector and the ranking
		/// panel each time the component is enabled.
		/// </summary>
		[SerializeField] private Color _inactiveColor = Color.white;
		[SerializeField] private Color _selectedColor = Color.white;

		/// <summary>
		/// Key into featureDashboardData, also compared with "10" to pick the star target and to
		/// skip the speaking panel.
		/// </summary>
		private string _featureId = string.Empty;
		/// <summary>
		/// Reset to "0" by Setup and otherwise changed only through PackageSelector_OnChange.
		/// </summary>
		private string _packageId = string.Empty;
		private string _userId = string.Empty;
		/// <summary>
		/// Starts as ThisWeek, matching the Monday-to-Sunday range computed in Start.
		/// </summary>
		private DatesFilterState _datesFilterState = DatesFilterState.ThisWeek;

		/// <summary>
		/// Full response; CreateRankingDicionary reads user names from its users map, while the
		/// chosen feature's entry is cached in _featureDashboardData.
		/// </summary>
		private UserDashboardDataResponse _userDashboardData = null;
		private UserDashboardDataResponse.DashboardData _featureDashboardData = null;

		/// <summary>
		/// Holds the tab content that was hidden when the date selector opened; null while the
		/// selector is closed, which DashboardTab_OnClick uses to decide whether to close it.
		/// </summary>
		private GameObject _lastActiveTab = null;

		/// <summary>
		/// Inclusive range shown in _dateLabel; GetDateRangeString formats only the date part.
		/// </summary>
		private System.DateTime _startDate;
		private System.DateTime _endDate;

		public DashboardFeaturesPopup FeaturesPopup { get { return _featuresPopup; } }
		public DashboardPackageSelector PackageSelector { get { return _packageSelector; } }
		public DashboardDatesSelector DatesSelector { get { return _datesSelector; } }

		public DashboardSummary Summary { get { return _summary; } }
		public DashboardProgress Progress { get { return _progress; } }
		public DashboardAttendance Attendance { get { return _attendance; } }
		public DashboardSpeaking Speaking { get { return _speaking; } }
		public DashboardRanking Ranking { get { return _ranking; } }

		public string CurrentFeatureId { get { return _featureId; } }
		public string CurrentPackegeId { get { return _packageId; } }
		/// <summary>
		/// Rebuilt from the current start and end dates on every read.
		/// </summary>
		public string DateRange { get { return GetDateRangeString(); } }
		public DatesFilterState DatesFilter { get { return _datesFilterState; } }
		public System.DateTime StartDate { get { return _startDate; } }
		public System.DateTime EndDate { get { return _endDate; } }

		/// <summary>
		/// Activates the root and subscribes handlers; calling Show twice without Hide subscribes
		/// each handler twice, so every event would then run it twice.
		/// </summary>
		public override void Show()
		{
			_root.SetActive(true);

			FeaturesPopup.OnFeaturesChange += FeaturesPopup_OnChange;
			PackageSelector.OnPackageChange += PackageSelector_OnChange;
			DatesSelector.OnDateRangeChange += DatesSelector_OnDateRangeChange;
			DatesSelector.OnCancelBtnClick += DatesSelector_OnCancelBtnClick;

			foreach (DashboardTabButton t in _tabObjects)
			{
				t.OnDashboardTabClick += DashboardTab_OnClick;
			}

			// Height over width, so a landscape 4:3 screen such as 1024x768 gives 0.75; the 0.01
			// tolerance absorbs rounding, and portrait 3:4 (about 1.33) does not match.
			float ratio = (float)Screen.height / Screen.width;

			// Check device resolution 4:3
			if (Mathf.Abs(ratio - 0.75f) < 0.01f)
			{
				// width goes to every tab rim and date selector button; width2 goes to the top-row
				// buttons, whose grid cells get 10 extra units, giving 376.
				int width = 180;
				int width2 = 366;

				_tabsGrid.cellWidth = width4on3;

				foreach (DashboardTabButton btn in _tabObjects)
				{
					btn.RimSprite.width = width;
				}

				// repositionNow asks the grid to lay out its children again with the new cell
				// width; the coroutine waits two frames before refreshing the button offsets, so
				// the refresh comes after the frames in which the grid can apply this flag.
				_tabsGrid.repositionNow = true;
				UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateButtonsOffset(_tabObjects));

				_topButtonsGrid.cellWidth = width2 + 10;
				_datesSelector.mainButton.RimSprite.width = width2;
				_packageSelector.Popup.GetComponent<UISprite>().width = width2;
				_topButtonsGrid.repositionNow = true;
				UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateButtonOffset(_datesSelector.mainButton));

				_datesSelector.thisWeekBtn.RimSprite.width = width;
				_datesSelector.last7DaysBtn.RimSprite.width = width;
				_datesSelector.lastMonthBtn.RimSprite.width = width;
				_datesSelector.rangeFromBtn.RimSprite.width = width;
				_datesSelector.rangeToBtn.RimSprite.width = width;
				_datesSelector.cancelBtn.RimSprite.width = width;
				_datesSelector.applyBtn.RimSprite.width = width;

				// The preset button group, the two lower buttons and the calendar are moved only
				// horizontally; each keeps its y, but the two-argument Vector3 constructor sets z
				// to 0.
				Transform t = _datesSelector.thisWeekBtn.transform.parent.transform;
				t.localPosition = new Vector3(172f, t.localPosition.y);

				Transform r1pos = _datesSelector.rangeFromBtn.transform;
				r1pos.localPosition = new Vector3(-78f, _datesSelector.rangeFromBtn.transform.localPosition.y);

				Transform r2pos = _datesSelector.cancelBtn.transform;
				r2pos.localPosition = new Vector3(-78f, _datesSelector.cancelBtn.transform.localPosition.y);

				Transform calendarPos = _datesSelector.calendar.transform.parent.transform;
				calendarPos.localPosition = new Vector3(26f, calendarPos.localPosition.y);

				_ranking.buttonsContainer.localPosition = new Vector3(-49, _ranking.buttonsContainer.localPosition.y);
				_ranking.labelTransform.localPosition = new Vector3(-320, _ranking.labelTransform.localPosition.y);

				// Set only here and never reset by this class, so it stays true for the panel's
				// lifetime.
				_ranking.is4on3 = true;
			}
		}

		/// <summary>
		/// Waits until the end of the second frame after Show, then asks each tab button's
		/// UIButtonOffset, where one exists, to refresh its stored local position.
		/// </summary>
		private IEnumerator UpdateButtonsOffset(List<DashboardTabButton> buttonList)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			foreach (DashboardTabButton b in buttonList)
			{
				UIButtonOffset offset = b.GetComponent<UIButtonOffset>();
				if (offset)
				{
					offset.UpdateLocalPosition();
				}
			}
		}

		/// <summary>
		/// Single-button form of UpdateButtonsOffset, used for the date selector's main button
		/// after the top grid is repositioned.
		/// </summary>
		private IEnumerator UpdateButtonOffset(DashboardWidgetButton button)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			UIButtonOffset btnOffset = button.GetComponent<UIButtonOffset>();
			if (btnOffset)
			{
				btnOffset.UpdateLocalPosition();
			}
		}

		/// <summary>
		/// Removes exactly the handlers that Show added, then deactivates the root; it does not
		/// close an open date selector or clear _lastActiveTab.
		/// </summary>
		public override void Hide()
		{
			FeaturesPopup.OnFeaturesChange -= FeaturesPopup_OnChange;
			PackageSelector.OnPackageChange -= PackageSelector_OnChange;
			DatesSelector.OnDateRangeChange -= DatesSelector_OnDateRangeChange;
			DatesSelector.OnCancelBtnClick -= DatesSelector_OnCancelBtnClick;

			foreach (DashboardTabButton t in _tabObjects)
			{
				t.OnDashboardTabClick -= DashboardTab_OnClick;
			}

			_root.SetActive(false);
		}

		/// <summary>
		/// Opens the date selector in place of the current tab; if several content objects are
		/// active, the loop keeps the last one, and if none is active, _lastActiveTab is left as it
		/// was.
		/// </summary>
		public void DatesSelectorClick()
		{
			foreach (GameObject obj in _tabContentObjects)
			{
				if (obj.activeInHierarchy)
				{
					_lastActiveTab = obj;
				}
			}

			_lastActiveTab.SetActive(false);

			DatesSelector.mainButton.SetSelected(true, true);

			DatesSelector.Show();

			// A custom range is restored from the stored dates; a preset is restored by passing
			// only its state.
			if (_datesFilterState == DatesFilterState.Custom)
			{
				DatesSelector.SetInitialCustomState(_startDate, _endDate);
			}
			else
			{
				DatesSelector.State = _datesFilterState;
			}
		}

		void Start()
		{
			// Start of the current week in UTC. DayOfWeek runs Sunday=0 to Saturday=6, so on a
			// Wednesday (3) this subtracts (3+6)%7 = 2 days and lands on Monday; on a Sunday it subtracts 6.
			_startDate = System.DateTime.UtcNow.AddDays(-(((int)System.DateTime.UtcNow.DayOfWeek + 6) % 7));
			_endDate = _startDate.AddDays(6);
			// Filled once here; after that only DatesSelector_OnDateRangeChange updates the label.
			_dateLabel.text = GetDateRangeString();
		}

		/// <summary>
		/// Unity runs OnEnable before Start on the first enable, so the colors are in place before
		/// any tab is used.
		/// </summary>
		private void OnEnable()
		{
			foreach (DashboardTabButton t in _tabObjects)
			{
				t.SetupColors(_activeColor, _inactiveColor, _selectedColor);
			}

			DatesSelector.SetupColors(_activeColor, _inactiveColor, _selectedColor);

			_ranking.SetupColors(_activeColor, _inactiveColor, _selectedColor);
		}

		/// <summary>
		/// Forwards without comparing to _featureId, which only changes through Setup.
		/// </summary>
		private void FeaturesPopup_OnChange(string newValue)
		{
			if (OnFeaturesChange != null)
			{
				OnFeaturesChange(newValue);
			}
		}

		/// <summary>
		/// _packageId is updated only when a listener exists; with no subscriber it keeps its old
		/// value.
		/// </summary>
		private void PackageSelector_OnChange(string newValue)
		{
			if (OnPackageChange != null && newValue != _packageId)
			{
				_packageId = newValue;
				OnPackageChange(newValue);
			}
		}

		/// <summary>
		/// Clicking a tab while the date selector is open closes the selector and leaves the
		/// remembered tab content inactive.
		/// </summary>
		private void DashboardTab_OnClick()
		{
			if (_lastActiveTab != null)
			{
				HideDateSelecor(false);
			}
		}

		/// <summary>
		/// Only a change in state or in either date updates the stored range, the label and the
		/// listeners; the selector is closed in every case, re-showing the hidden tab.
		/// </summary>
		private void DatesSelector_OnDateRangeChange(DatesFilterState state, System.DateTime startDate, System.DateTime endDate)
		{
			if (state != _datesFilterState ||
				startDate != _startDate ||
				endDate != _endDate)
			{
				_datesFilterState = state;

				_startDate = startDate;
				// A MinValue end date is treated as a single-day range, so a start day D shows as
				// "D - D".
				_endDate = endDate == System.DateTime.MinValue ? startDate : endDate;

				_dateLabel.text = GetDateRangeString();

				if (OnDateRangeChange != null)
				{
					OnDateRangeChange(state, startDate, endDate);
				}
			}

			HideDateSelecor();
		}

		private void DatesSelector_OnCancelBtnClick()
		{
			HideDateSelecor();
		}

		/// <summary>
		/// Expects _lastActiveTab to have been set by DatesSelectorClick; it sets that object's
		/// active state and then clears the reference.
		/// </summary>
		private void HideDateSelecor(bool activateLastTab = true)
		{
			DatesSelector.mainButton.SetSelected(false, true);
			DatesSelector.Hide();
			_lastActiveTab.SetActive(activateLastTab);
			_lastActiveTab = null;
		}

		/// <summary>
		/// Day.Month.Year without zero padding, so day 5 of month 3 prints as 5.3 followed by the
		/// year.
		/// </summary>
		private string GetDateRangeString()
		{
			string startDate = string.Format("{0}.{1}.{2}", _startDate.Day, _startDate.Month, _startDate.Year);
			string endDate = string.Format("{0}.{1}.{2}", _endDate.Day, _endDate.Month, _endDate.Year);

			return startDate + " - " + endDate;
		}

		/// <summary>
		/// Joins the nonzero day, hour and minute parts with spaces and drops seconds; a span under
		/// one minute, or a negative one, yields an empty string, which callers replace with a zero
		/// text.
		/// </summary>
		private string FormattedDate(System.TimeSpan time, bool isShortMin = true)
		{
			string str = string.Empty;

			if (time.Days > 0)
			{
				string day_day = time.Days != 1 ? LocalizationManager.Instance.GetLocalizedString(_DAYS) : LocalizationManager.Instance.GetLocalizedString(_DAY);
				str += time.Days.ToString() + " " + day_day;
			}

			if (time.Hours > 0)
			{
				if (!string.IsNullOrEmpty(str)) str += " ";
				string day_hour = time.Hours != 1 ? LocalizationManager.Instance.GetLocalizedString(_HOURS) : LocalizationManager.Instance.GetLocalizedString(_HOUR);
				str += time.Hours.ToString() + " " + day_hour;
			}

			if (time.Minutes > 0)
			{
				if (!string.IsNullOrEmpty(str)) str += " ";

				// Minutes use the bare "m" unless isShortMin is false and no day or hour part was
				// written; with isShortMin false, 5 minutes alone give "5" plus the localized mins
				// word, while 1 h 5 min give the hour text plus "5 m".
				string day_minute = "m";

				if (!isShortMin && string.IsNullOrEmpty(str))
				{
					day_minute = time.Minutes != 1 ? LocalizationManager.Instance.GetLocalizedString(_MINS) : LocalizationManager.Instance.GetLocalizedString(_MIN);
				}

				str += time.Minutes.ToString() + " " + day_minute;
			}

			return str;
		}

		/// <summary>
		/// Replaces an exact zero divisor with 0.01 so the division stays finite; 0 learned minutes
		/// over a zero target then gives 0, which GetResultValue raises to 0.05.
		/// </summary>
		private float CheckNotZero(double val)
		{
			return (float)(val != 0 ? val : 0.01f);
		}

		/// <summary>
		/// Formats "learned / needed", writing "0" on the left when learned is under a minute; the
		/// right side is empty in that same case.
		/// </summary>
		private string GetResultString(System.TimeSpan learned, System.TimeSpan needed)
		{
			string learnedString = FormattedDate(learned);
			string result = (string.IsNullOrEmpty(learnedString) ? "0" : learnedString) + " / " + FormattedDate(needed);

			return result;
		}

		/// <summary>
		/// Fraction of the target reached, clamped to 0.05–1: 30 minutes against a 60 minute target
		/// gives 0.5, 0 minutes gives 0.05, and 90 minutes gives 1.
		/// </summary>
		private float GetResultValue(System.TimeSpan learned, System.TimeSpan needed)
		{
			float value = Mathf.Clamp((float)learned.TotalMinutes / CheckNotZero(needed.TotalMinutes), 0.05f, 1.0f);

			return value;
		}

		/// <summary>
		/// Averages the package progress strings using the current culture; a single entry is
		/// parsed directly, otherwise entries that fail to parse add 0 but still count toward the
		/// divisor, so "40", "60" and "x" give 100 / 3 = 33.33. A null map yields 0.
		/// </summary>
		private float GetUserProgress(UserDashboardDataResponse.DashboardData data)
		{
			float progress = 0;

			if (data.summary.progressByPackage.values != null)
			{
				if (data.summary.progressByPackage.values.Count == 1)
				{
					progress = float.Parse(System.Linq.Enumerable.FirstOrDefault(data.summary.progressByPackage.values).Value);
				}
				else
				{
					float totalPr = 0;

					foreach (KeyValuePair<string, string> pair in data.summary.progressByPackage.values)
					{
						float newProgress = 0;
						if (float.TryParse(pair.Value, out newProgress))
							totalPr += newProgress;
					}

					progress = totalPr / data.summary.progressByPackage.values.Count;
				}
			}

			return progress;
		}

		// SETUP FEATURES
		private void SetupSummary(UserDashboardDataResponse.DashboardData data = null)
		{
			data = data != null ? data : _featureDashboardData;

			int rankPlace = 0;

			// The user's place is the key of their byTotalPoints entry parsed as an int; it stays
			// 0 if the user is not listed.
			Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> byScoreList = data.ranking.byTotalPoints.values;
			foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair in byScoreList)
			{
				if (pair.Value.userId == _userId)
				{
					rankPlace = int.Parse(pair.Key);
					break;
				}
			}

			Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> byTimeList = data.ranking.byDuration.values;

			int starsCount = data.summary.result.stars.ToInt32();
			string progress = GetUserProgress(data).ToString("F2");

			// Study time is the value of the user's byDuration entry, read as milliseconds.
			System.TimeSpan studyTime = System.TimeSpan.FromMilliseconds(int.Parse(System.Linq.Enumerable.FirstOrDefault(
				byTimeList,
				delegate (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair)
				{
					return pair.Value.userId == _userId;
				}).Value.value));

			// Average minutes per day of the period: 90 minutes over 3 days gives 30, and 0 over 0
			// gives NaN, which becomes 0.
			double avgInmin = studyTime.TotalMinutes / data.summary.attendance.periodOfLearning;
			avgInmin = double.IsNaN(avgInmin) ? 0 : avgInmin;
			System.TimeSpan averageStudyTime = System.TimeSpan.FromMinutes(avgInmin);

			string time = FormattedDate(studyTime, false);
			// An empty FormattedDate result means less than a minute, shown as 0 with the
			// localized min word.
			time = !string.IsNullOrEmpty(time) ? time : "0 " + LocalizationManager.Instance.GetLocalizedString(_MIN);

			string averageTime = FormattedDate(averageStudyTime, false);
			averageTime = !string.IsNullOrEmpty(averageTime) ? averageTime : "0 " + LocalizationManager.Instance.GetLocalizedString(_MIN);

			string averageResult = LocalizationManager.Instance.GetLocalizedString(_AVERAGE) + " " + LocalizationManager.Instance.GetLocalizedString(_STUDY_TIME) + " " + averageTime;
			string beatResult = LocalizationManager.Instance.GetLocalizedString(_YOUR) + " " + LocalizationManager.Instance.GetLocalizedString(_RANK) + " " + LocalizationManager.Instance.GetLocalizedString(_BY_POINTS).ToLower();
			string hasEarned = LocalizationManager.Instance.GetLocalizedString(_YOU) + " " + LocalizationManager.Instance.GetLocalizedString(_HAVE_EARNED) + " " + starsCount + " " + LocalizationManager.Instance.GetLocalizedString(_STARS).ToLower();

			_summary.Setup(time, averageResult, rankPlace, beatResult, progress, hasEarned);
		}

		/// <summary>
		/// Unlike SetupSummary, the place passed on here is the value field of the user's
		/// byTotalPoints entry, not its key.
		/// </summary>
		private void SetupProgress(UserDashboardDataResponse.DashboardData data = null)
		{
			data = data != null ? data : _featureDashboardData;
			int rankPlace = 0;

			Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> list = data.ranking.byTotalPoints.values;
			foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair in list)
			{
				if (pair.Value.userId == _userId)
				{
					rankPlace = int.Parse(pair.Value.value);
					break;
				}
			}

			int starsCount = !string.IsNullOrEmpty(data.summary.result.stars) ? data.summary.result.stars.ToInt32() : 0;

			float progressValue = GetUserProgress(data);

			// Progress is shown with two decimals and a percent sign, then scaled to 0–1 for the
			// bar: 42.5 becomes "42.50% …" and 0.425.
			string progressString = progressValue.ToString("F2") + "% " + LocalizationManager.Instance.GetLocalizedString(_OF_COURCE_LEARNT);
			progressValue /= 100;
			string result = starsCount + " " + LocalizationManager.Instance.GetLocalizedString(_STARS_GOT);

			// The star bar divides by 264 when _featureId is "10" and by 144 otherwise, without
			// clamping; 72 stars over 144 give 0.5.
			float resultValue = _featureId == "10" ? ((float)starsCount / 264) : ((float)starsCount / 144);
			_progress.Setup(progressString, progressValue, rankPlace, result, resultValue);
		}

		/// <summary>
		/// The first bar compares study time with a daily target of periodOfLearning × 15 minutes;
		/// the second compares periodOfLearning days passed with durationOfLearning days in total.
		/// </summary>
		private void SetupAttendance(UserDashboardDataResponse.DashboardData data = null)
		{
			data = data != null ? data : _featureDashboardData;

			string studyTimeInMs = System.Linq.Enumerable.FirstOrDefault(
				data.ranking.byDuration.values,
				delegate (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair)
				{
					return pair.Value.userId == _userId;
				}).Value.value;

			System.TimeSpan studyTime = System.TimeSpan.FromMilliseconds(int.Parse(studyTimeInMs));

			System.TimeSpan resultDaily = System.TimeSpan.FromMinutes(data.summary.attendance.periodOfLearning * _DEFAULT_SESSION_TIME);
			System.TimeSpan resultTotal = System.TimeSpan.FromDays(data.summary.attendance.durationOfLearning);
			System.TimeSpan passedTotal = System.TimeSpan.FromDays(data.summary.attendance.periodOfLearning);

			string attendanceStr = data.summary.attendance.frequency;
			// The last character of frequency is cut off before parsing, so "80%" gives 0.8, while
			// the full string is still shown as text.
			float attendanceValue = float.Parse(attendanceStr.Substring(0, attendanceStr.Length - 1)) / 100;

			double avgInmin = studyTime.TotalMinutes / data.summary.attendance.periodOfLearning;
			avgInmin = double.IsNaN(avgInmin) ? 0 : avgInmin;
			System.TimeSpan averageStudyTime = System.TimeSpan.FromMinutes(avgInmin);

			string studyTimeStr = FormattedDate(studyTime, false);
			studyTimeStr = !string.IsNullOrEmpty(studyTimeStr) ? studyTimeStr : "0 " + LocalizationManager.Instance.GetLocalizedString(_MIN);
			string averageStudyTimeStr = FormattedDate(averageStudyTime, false);
			averageStudyTimeStr = !string.IsNullOrEmpty(averageStudyTimeStr) ? averageStudyTimeStr : "0 " + LocalizationManager.Instance.GetLocalizedString(_MIN);

			string result1 = LocalizationManager.Instance.GetLocalizedString(_OVERALL) + " " + studyTimeStr;
			string result2 = LocalizationManager.Instance.GetLocalizedString(_AVERAGE) + " " + averageStudyTimeStr + " " + LocalizationManager.Instance.GetLocalizedString(_PER_DAY);
			string inSelectedPeriodStr = " " + LocalizationManager.Instance.GetLocalizedString(_IN_SELECTED_PERIOD);
			_attendance.Setup(result1,
							  result2,
							  GetResultString(studyTime, resultDaily) + inSelectedPeriodStr,
							  GetResultValue(studyTime, resultDaily),
							  GetResultString(passedTotal, resultTotal),
							  GetResultValue(passedTotal, resultTotal),
							  attendanceStr,
							  attendanceValue);
		}

		/// <summary>
		/// Returns before touching the panel for feature "10"; otherwise it defaults to the
		/// low-difficulty analysis of the cached feature entry.
		/// </summary>
		private void SetupSpeaking(UserDashboardDataResponse.DashboardData.ASR.Difficulty data = null)
		{
			if (_featureId == "10")
				return;

			data = data != null ? data : _featureDashboardData.asrLevelAnalysis.lowDifficulty;

			_speaking.Setup(data.totalTimes, data.good, data.moderate, data.fair, data.poor);
		}

		/// <summary>
		/// Clears the panel first, then passes it the merged per-user records and the current user
		/// id.
		/// </summary>
		private void SetupRanking(UserDashboardDataResponse.DashboardData data = null)
		{
			data = data != null ? data : _featureDashboardData;

			_ranking.Clear();
			_ranking.Setup(CreateRankingDicionary(data), _userId);
		}

		/// <summary>
		/// Merges the three rankings into one record per user id. Each place is the 1-based
		/// position in that dictionary's enumeration order, not its key, and each value is copied
		/// as a string. A user missing from one list keeps that slot as created. Names come from
		/// _userDashboardData.users, so every ranked id must appear there.
		/// </summary>
		private Dictionary<string, UserRecords> CreateRankingDicionary(UserDashboardDataResponse.DashboardData data = null)
		{
			data = data != null ? data : _featureDashboardData;

			Dictionary<string, UserRecords> userDictionary = new Dictionary<string, UserRecords>();

			Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> list = null;

			list = data.ranking.byTotalPoints.values;

			int n = 0;
			foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair in list)
			{
				if (userDictionary.ContainsKey(pair.Value.userId))
				{
					UserRecords tempRecord = userDictionary[pair.Value.userId];
					tempRecord.Score.place = (n + 1).ToString();
					tempRecord.Score.value = pair.Value.value;
				}
				else
				{
					UserRecords tempRecord = new UserRecords()
					{
						userName = _userDashboardData.users[pair.Value.userId].username
					};

					tempRecord.Score.place = (n + 1).ToString();
					tempRecord.Score.value = pair.Value.value;

					userDictionary.Add(pair.Value.userId, tempRecord);
				}

				n++;
			}

			list = data.ranking.byProgress.values;

			n = 0;
			foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair in list)
			{
				if (userDictionary.ContainsKey(pair.Value.userId))
				{
					UserRecords tempRecord = userDictionary[pair.Value.userId];
					tempRecord.Progress.place = (n + 1).ToString();
					tempRecord.Progress.value = pair.Value.value;
				}
				else
				{
					UserRecords tempRecord = new UserRecords()
					{
						userName = _userDashboardData.users[pair.Value.userId].username
					};

					tempRecord.Progress.place = (n + 1).ToString();
					tempRecord.Progress.value = pair.Value.value;

					userDictionary.Add(pair.Value.userId, tempRecord);
				}

				n++;
			}

			list = data.ranking.byDuration.values;

			n = 0;
			foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> pair in list)
			{
				if (userDictionary.ContainsKey(pair.Value.userId))
				{
					UserRecords tempRecord = userDictionary[pair.Value.userId];
					tempRecord.Time.place = (n + 1).ToString();
					tempRecord.Time.value = pair.Value.value;
				}
				else
				{
					UserRecords tempRecord = new UserRecords()
					{
						userName = _userDashboardData.users[pair.Value.userId].username
					};

					tempRecord.Time.place = (n + 1).ToString();
					tempRecord.Time.value = pair.Value.value;

					userDictionary.Add(pair.Value.userId, tempRecord);
				}

				n++;
			}

			return userDictionary;
		}

		/// <summary>
		/// Stores the ids and the response, resets the package to "0", then fills summary,
		/// progress, attendance and ranking in that order; the speaking panel is not filled here.
		/// featureDashboardData must contain featureId.
		/// </summary>
		public void Setup(string userId, string featureId, UserDashboardDataResponse dashboardData)
		{
			_userId = userId;

			_featureId = featureId;
			_packageId = "0";
			_userDashboardData = dashboardData;
			_featureDashboardData = _userDashboardData.featureDashboardData[_featureId];

			SetupSummary();
			SetupProgress();
			SetupAttendance();
			SetupRanking();
		}

		/// <summary>
		/// Refills the same four panels for the current feature without replacing
		/// _userDashboardData or _featureDashboardData, so ranking names still come from the stored
		/// response.
		/// </summary>
		public void UpdatePackageInfo(UserDashboardDataResponse dashboardData = null)
		{
			UserDashboardDataResponse.DashboardData tempFeatureData = dashboardData != null ? dashboardData.featureDashboardData[_featureId] : _featureDashboardData;

			SetupSummary(tempFeatureData);
			SetupProgress(tempFeatureData);
			SetupAttendance(tempFeatureData);
			SetupRanking(tempFeatureData);
		}
	}
}
