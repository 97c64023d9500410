/*
 * Gives a MonoBehaviour subclass one shared instance. Instance reuses a T already in the scene, or
 * else builds a GameObject with T attached. The first T to run Awake is registered, and quitting
 * the application clears the reference.
 */
using UnityEngine;

public abstract class UnitySingleton<T>: MonoBehaviour where T: UnitySingleton<T>
{
	private static T _instance;

	protected UnitySingleton(){ }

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
		if (_instance != null)
			return;

		var type = typeof(T);

		_instance = FindObjectOfType(type) as T;
		if (_instance != null) return;

		// Adding the component runs its Awake right away, which registers it before GetComponent
		// assigns the same object.
		_instance = new GameObject("(singleton) " + type.Name, type).GetComponent<T>();
	}

	public static bool Exists
	{
		get
		{
			return _instance != null;
		}
	}

	protected virtual void OnAwake()
	{
	}

	/// <summary>
	/// Overrides must call base.Awake, as CoroutinesManager does, so that registration and OnAwake
	/// still run.
	/// </summary>
	protected virtual void Awake()
	{
		if (_instance == null)
		{
			_instance = this as T;
		}
		OnAwake();
	}

	protected virtual void OnApplicationQuit()
	{
		_instance = null;
	}
}
