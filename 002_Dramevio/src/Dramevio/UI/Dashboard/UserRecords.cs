namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// One user's row of the ranking: the name and the place and value in each of the three rankings.
    /// </summary>
    public class UserRecords
    {
        public string userName;
        public RankingFilterRecord Score;
        public RankingFilterRecord Progress;
        public RankingFilterRecord Time;
    }
}
