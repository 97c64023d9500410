// Stand-in for BestHTTP's extension methods: the string-to-number helper the game uses.
namespace BestHTTP.Extensions
{
    public static class Extensions
    {
        /// <summary>The number in str, or defaultValue when str is null or not a number.</summary>
        public static int ToInt32(this string str, int defaultValue = 0)
        {
            int value;
            return int.TryParse(str, out value) ? value : defaultValue;
        }
    }
}
