// Stand-in for Unity's QualitySettings: the quality levels of a new Unity project and the one in use. Nothing is
// drawn, so a level changes only what is reported.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        private static readonly string[] Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int _level = Names.Length - 1;

        public static string[] names { get { return (string[])Names.Clone(); } }

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = Mathf.Clamp(index, 0, Names.Length - 1);
        }
    }
}
