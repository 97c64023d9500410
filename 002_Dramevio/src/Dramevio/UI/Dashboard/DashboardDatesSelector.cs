using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// Picks the dashboard's date range: this week, the last 7 days, the last month, or a custom
    /// range whose first and last days are chosen on a month calendar. Apply reports the range, with
    /// DateTime.MinValue as the end of a single-day range; Cancel reports nothing but the cancel.
    /// Dates are UTC days; days after today cannot be chosen. The buttons' click callbacks must be
    /// wired to the Btn handlers below.
    /// </summary>
    public class DashboardDatesSelector : MonoBehaviour
    {
        public delegate void DateSelect(DateTime date);

        public event DashboardWidget.DateRangeChange OnDateRangeChange;
        public event Action OnCancelBtnClick;

        public DashboardWidgetButton mainButton;
        public DashboardWidgetButton thisWeekBtn;
        public DashboardWidgetButton last7DaysBtn;
        public DashboardWidgetButton lastMonthBtn;
        public DashboardWidgetButton rangeFromBtn;
        public DashboardWidgetButton rangeToBtn;
        public DashboardWidgetButton cancelBtn;
        public DashboardWidgetButton applyBtn;
        public UIGrid calendar;

        [SerializeField] private GameObject _root;
        [SerializeField] private UILabel _monthLabel;
        [SerializeField] private List<DashboardCalendarButton> _days = new List<DashboardCalendarButton>();

        private DatesFilterState _state = DatesFilterState.ThisWeek;
        private DateTime _from;
        private DateTime _to;
        private DateTime _month;
        private bool _isEditingTo;

        public DatesFilterState State
        {
            set
            {
                _state = value;
                DateTime today = DateTime.UtcNow.Date;
                _to = today;
                if (value == DatesFilterState.ThisWeek)
                {
                    _from = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                    _to = _from.AddDays(6);
                }
                else if (value == DatesFilterState.LastWeek)
                {
                    _from = today.AddDays(-6);
                }
                else if (value == DatesFilterState.LastMonth)
                {
                    _from = today.AddMonths(-1).AddDays(1);
                }
                else if (value != DatesFilterState.Custom)
                {
                    _from = today;
                }

                _isEditingTo = false;
                Refresh();
            }
        }

        private void Awake()
        {
            foreach (var day in _days)
            {
                day.OnDateSelect += Day_OnDateSelect;
            }
        }

        public void Show()
        {
            NGUITools.SetActive(_root, true);
        }

        public void Hide()
        {
            NGUITools.SetActive(_root, false);
        }

        public void SetupColors(Color activeColor, Color inactiveColor, Color selectedColor)
        {
            foreach (var button in new[] { mainButton, thisWeekBtn, last7DaysBtn, lastMonthBtn, rangeFromBtn, rangeToBtn, cancelBtn, applyBtn })
            {
                button.SetupColors(activeColor, inactiveColor, selectedColor);
            }

            foreach (var day in _days)
            {
                day.SetupColors(activeColor, inactiveColor, selectedColor);
            }
        }

        /// <summary>
        /// Opens the selector on a custom range; an end before the start makes a single-day range.
        /// </summary>
        public void SetInitialCustomState(DateTime startDate, DateTime endDate)
        {
            _state = DatesFilterState.Custom;
            _from = startDate.Date;
            _to = endDate.Date > _from ? endDate.Date : DateTime.MinValue;
            _isEditingTo = false;
            Refresh();
        }

        public void ThisWeekBtnClick()
        {
            State = DatesFilterState.ThisWeek;
        }

        public void Last7DaysBtnClick()
        {
            State = DatesFilterState.LastWeek;
        }

        public void LastMonthBtnClick()
        {
            State = DatesFilterState.LastMonth;
        }

        /// <summary>
        /// Starts a custom range, or goes back to choosing its first day.
        /// </summary>
        public void RangeFromBtnClick()
        {
            _state = DatesFilterState.Custom;
            _isEditingTo = false;
            Refresh();
        }

        public void RangeToBtnClick()
        {
            _state = DatesFilterState.Custom;
            _isEditingTo = true;
            Refresh();
        }

        public void PrevMonthBtnClick()
        {
            ShowMonth(_month.AddMonths(-1));
        }

        public void NextMonthBtnClick()
        {
            ShowMonth(_month.AddMonths(1));
        }

        public void ApplyBtnClick()
        {
            if (OnDateRangeChange != null)
            {
                OnDateRangeChange(_state, _from, _to);
            }
        }

        public void CancelBtnClick()
        {
            if (OnCancelBtnClick != null)
            {
                OnCancelBtnClick();
            }
        }

        /// <summary>
        /// A day sets the end being chosen, then moves on to the last day. A last day before the
        /// first swaps them; choosing the first day again leaves a single-day range.
        /// </summary>
        private void Day_OnDateSelect(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return;
            }

            _state = DatesFilterState.Custom;
            if (!_isEditingTo)
            {
                _from = date;
                if (_to != DateTime.MinValue && _to <= _from)
                {
                    _to = DateTime.MinValue;
                }
            }
            else if (date < _from)
            {
                _to = _from;
                _from = date;
            }
            else
            {
                _to = date > _from ? date : DateTime.MinValue;
            }

            _isEditingTo = true;
            Refresh();
        }

        private void Refresh()
        {
            thisWeekBtn.SetSelected(_state == DatesFilterState.ThisWeek);
            last7DaysBtn.SetSelected(_state == DatesFilterState.LastWeek);
            lastMonthBtn.SetSelected(_state == DatesFilterState.LastMonth);
            rangeFromBtn.SetSelected(_state == DatesFilterState.Custom && !_isEditingTo);
            rangeToBtn.SetSelected(_state == DatesFilterState.Custom && _isEditingTo);
            rangeFromBtn.Text = DayText(_from);
            rangeToBtn.Text = DayText(_to);
            ShowMonth(_isEditingTo && _to != DateTime.MinValue ? _to : _from);
        }

        /// <summary>
        /// Fills the day cells with the month, weeks starting on Monday, and highlights the range.
        /// </summary>
        private void ShowMonth(DateTime dayOfMonth)
        {
            _month = new DateTime(dayOfMonth.Year, dayOfMonth.Month, 1);
            _monthLabel.text = _month.ToString("MMMM yyyy");
            DateTime today = DateTime.UtcNow.Date;
            DateTime last = _to == DateTime.MinValue ? _from : _to;
            int offset = ((int)_month.DayOfWeek + 6) % 7;

            for (int i = 0; i < _days.Count; i++)
            {
                DateTime date = _month.AddDays(i - offset);
                bool inMonth = date.Month == _month.Month;
                _days[i].Date = inMonth ? date : DateTime.MinValue;
                _days[i].SetActive(inMonth && date <= today);
                _days[i].SetHighlighted(inMonth && date >= _from && date <= last);
            }
        }

        private static string DayText(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : string.Format("{0}.{1}.{2}", date.Day, date.Month, date.Year);
        }
    }
}
