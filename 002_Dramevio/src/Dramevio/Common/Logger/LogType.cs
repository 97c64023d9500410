namespace Dramevio.Common.Logger
{
    /// <summary>
    /// The kinds of message the logger writes. OrbitWidget names it in an alias, so that it wins over
    /// UnityEngine.LogType there; nothing in this fragment uses a value of it.
    /// </summary>
    public enum LogType
    {
    }
}
