/// <summary>
/// Lazily creates one shared instance of T through its parameterless constructor. The lock and the
/// second null check mean concurrent first reads assign the instance once. Exists checks for the
/// instance without creating it.
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
	static object _sync = new object( );
	static T _instance = default(T);

	protected Singleton() {}

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				CreateIfNotExists();
			}

			return _instance;
		}
	}

	public static void CreateIfNotExists()
	{
		lock (_sync)
		{
			if (_instance == null)
			{
				_instance = new T();
			}
		}
	}

	public static bool Exists
	{
		get
		{
			return !(_instance == null);
		}
	}
}
