/*
 * Defines the date ranges, sort keys and text record of a place and a value that the dashboard
 * uses to filter and show the ranking.
 */
using Dramevio.Hospitality;
using Dramevio.SalsaBridge;
using Dramevio.UI.Widgets;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    public enum DatesFilterState
    {
        None,
        ThisWeek,
        LastWeek,
        LastMonth,
        Custom
    }

    public enum SortRankingFilter
    {
        ByScore,
        ByProgress,
        ByTime
    }

    public struct RankingFilterRecord 
    {
        public string place;
        public string value;
    }
}
