/*
 * Draws the ranking rows from a dictionary of UserRecords keyed by user id. Setup stores the
 * records and the current user's id, then builds the rows; each filter button handler changes the
 * active filter, destroys the existing rows and builds them again from the same stored records.
 * RecordOf picks which of a user's three records the active filter reads, both for ordering and
 * for the row labels, and ValueText formats that record's value. Colours are applied only while
 * rows are built, so SetupColors should come before Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// The ranking tab: one row per user, ordered by place in the chosen ranking (score, progress or
    /// study time), the current user's row in the selected colour. Each row prefab carries a
    /// DashboardRankingRow with its place, name and value labels. The filter buttons' click
    /// callbacks must be wired to the Btn handlers below.
    /// </summary>
    public class DashboardRanking : MonoBehaviour
    {
        public Transform buttonsContainer;
        public Transform labelTransform;
        public bool is4on3;

        [SerializeField] private DashboardWidgetButton _byScoreBtn;
        [SerializeField] private DashboardWidgetButton _byProgressBtn;
        [SerializeField] private DashboardWidgetButton _byTimeBtn;
        [SerializeField] private UIGrid _rowsGrid;
        [SerializeField] private GameObject _rowPrefab;

        private readonly List<GameObject> _rows = new List<GameObject>();
        private Dictionary<string, UserRecords> _records = new Dictionary<string, UserRecords>();
        private string _currentUserId;
        /// <summary>
        /// RecordOf and ValueText both read this, so it must only change through SetFilter, which
        /// rebuilds the rows.
        /// </summary>
        private SortRankingFilter _filter = SortRankingFilter.ByScore;
        /// <summary>
        /// Both colours stay white until SetupColors runs; rows built before that keep white
        /// labels.
        /// </summary>
        private Color _activeColor = Color.white;
        private Color _selectedColor = Color.white;

        public void SetupColors(Color activeColor, Color inactiveColor, Color selectedColor)
        {
            _activeColor = activeColor;
            _selectedColor = selectedColor;
            _byScoreBtn.SetupColors(activeColor, inactiveColor, selectedColor);
            _byProgressBtn.SetupColors(activeColor, inactiveColor, selectedColor);
            _byTimeBtn.SetupColors(activeColor, inactiveColor, selectedColor);
        }

        public void Setup(Dictionary<string, UserRecords> recordsByUserId, string currentUserId)
        {
            // The dictionary is kept as given, and every filter change reads it again to rebuild
            // the rows.
            _records = recordsByUserId;
            _currentUserId = currentUserId;
            ShowRows();
        }

        public void Clear()
        {
            foreach (var row in _rows)
            {
                NGUITools.Destroy(row);
            }

            _rows.Clear();
        }

        public void ByScoreBtnClick()
        {
            SetFilter(SortRankingFilter.ByScore);
        }

        public void ByProgressBtnClick()
        {
            SetFilter(SortRankingFilter.ByProgress);
        }

        public void ByTimeBtnClick()
        {
            SetFilter(SortRankingFilter.ByTime);
        }

        private void SetFilter(SortRankingFilter filter)
        {
            _filter = filter;
            // Old rows are destroyed first; without this the grid would hold the previous
            // ranking's rows as well as the new ones.
            Clear();
            ShowRows();
        }

        /// <summary>
        /// Users without a place in the chosen ranking get no row.
        /// </summary>
        private void ShowRows()
        {
            _byScoreBtn.SetSelected(_filter == SortRankingFilter.ByScore);
            _byProgressBtn.SetSelected(_filter == SortRankingFilter.ByProgress);
            _byTimeBtn.SetSelected(_filter == SortRankingFilter.ByTime);

            // Places are parsed as integers so "10" sorts after "9" rather than before it as text
            // would. A place that is not empty and not a number makes int.Parse throw.
            var ranked = _records.Where(pair => !string.IsNullOrEmpty(RecordOf(pair.Value).place))
                .OrderBy(pair => int.Parse(RecordOf(pair.Value).place));
            foreach (var pair in ranked)
            {
                var row = NGUITools.AddChild(_rowsGrid.gameObject, _rowPrefab);
                var labels = row.GetComponent<DashboardRankingRow>();
                RankingFilterRecord record = RecordOf(pair.Value);
                labels.place.text = record.place;
                labels.userName.text = pair.Value.userName;
                labels.value.text = ValueText(record.value);
                foreach (var label in new[] { labels.place, labels.userName, labels.value })
                {
                    // The row is highlighted when its dictionary key equals the current user's id.
                    label.color = pair.Key == _currentUserId ? _selectedColor : _activeColor;
                }

                _rows.Add(row);
            }

            // The grid lays out the new children only when this is called, after all rows are
            // added.
            _rowsGrid.Reposition();
        }

        private RankingFilterRecord RecordOf(UserRecords records)
        {
            // Any filter other than score or progress reads the time record.
            return _filter == SortRankingFilter.ByScore ? records.Score
                : _filter == SortRankingFilter.ByProgress ? records.Progress
                : records.Time;
        }

        /// <summary>
        /// Points as they come, progress in percent, study time (sent in milliseconds) in minutes.
        /// </summary>
        private string ValueText(string value)
        {
            if (_filter == SortRankingFilter.ByProgress)
            {
                return value + "%";
            }

            long ms;
            if (_filter == SortRankingFilter.ByTime && long.TryParse(value, out ms))
            {
                // Minutes are truncated: "5400000" ms gives 90 minutes, shown as "90 m", and
                // 119999 ms gives "1 m". A time value that is not a number is shown unchanged.
                return (int)TimeSpan.FromMilliseconds(ms).TotalMinutes + " m";
            }

            return value;
        }
    }
}
