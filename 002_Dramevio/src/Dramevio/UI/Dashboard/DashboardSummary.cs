/*
 * Shows the dashboard summary figures in the attendance, ranking and progress panels. Setup writes
 * each caller-supplied value into its label without recalculating anything.
 */
using System;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    public class DashboardSummary : MonoBehaviour
    {
        [Header("Attendance panel")]
        [SerializeField]
        private UILabel _totalTime;

        [SerializeField]
        private UILabel _averageTime;

        [Header("Ranking panel")]
        [SerializeField]
        private UILabel _rankByPoints;

        [SerializeField]
        private UILabel _beatingLabel;

        [Header("Progress Panel")]
        [SerializeField]
        private UILabel _earnedPoints;

        [SerializeField]
        private UILabel _completedCourseLabel;

        public DashboardSummary()
        {
        }

        /// <summary>
        /// The text is shown as given except in two cases: the integer rank is converted with
        /// ToString, and only progress gets a "%" suffix. completedPercent is shown exactly as it
        /// arrives, so any percent sign must already be part of it.
        /// </summary>
        public void Setup(string totalTime, string averageTime, int myRankByPoints, string beated, string progress, string completedPercent)
        {
            _totalTime.text             = totalTime;
            _averageTime.text           = averageTime;
            _rankByPoints.text          = myRankByPoints.ToString();
            _beatingLabel.text          = beated;
            _earnedPoints.text          = progress + "%";
            _completedCourseLabel.text  = completedPercent;
        }
    }
}
