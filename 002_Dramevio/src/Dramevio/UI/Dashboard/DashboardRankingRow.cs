using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// The labels of one ranking row.
    /// </summary>
    public class DashboardRankingRow : MonoBehaviour
    {
        public UILabel place;
        public UILabel userName;
        public UILabel value;
    }
}
