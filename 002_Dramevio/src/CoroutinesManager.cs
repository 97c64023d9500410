/*
 * Runs coroutines on one persistent MonoBehaviour, so plain classes can start them and optionally
 * get a callback when one ends. Each callback is driven by a second coroutine that yields on the
 * first. Grouped coroutines are recorded under a string key in a shared dictionary and removed
 * when they finish, so StopAsyncGroup can stop whatever in a group is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
 
public class CoroutinesManager : UnitySingleton<CoroutinesManager>
{

	/// <summary>
	/// Maps a group key to the enumerators started under it. A key stays once added, even after its
	/// list empties.
	/// </summary>
	private readonly Dictionary<string, List<IEnumerator>> _coroutines = new Dictionary<string, List<IEnumerator>>();
	
	public static Coroutine Async(IEnumerator coroutine, Action onFinish = null)
	{
		var corou = Instance.StartCoroutine(coroutine);

		if (onFinish != null)
			Await(corou, onFinish);
		
		return corou;
	}

	/// <summary>
	/// Starts or combine coroutines together. Use StopAsyncGroup to stop all coroutine of one type
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="coroutine">Coroutine.</param>
	/// <param name="onFinish">On finish.</param>
	public static Coroutine Async(string type, IEnumerator coroutine, Action onFinish = null)
	{
		var corou = Instance.AddCoroutine(type, coroutine);

		if (onFinish != null)
			Await(corou, onFinish);

		return corou;
	}

	public static void StopAsyncGroup(string type)
	{
		Instance.StopCoroutines(type);
	}

    public static void Await(Coroutine coroutine, Action onFinish)
    {
        Instance.StartCoroutine(Instance.AwaitCoroutine(coroutine, onFinish));
    }

    public static void Await(YieldInstruction coroutine, Action onFinish)
    {
        Instance.StartCoroutine(Instance.AwaitCoroutine(coroutine, onFinish));
    }

    protected override void Awake()
    {
        base.Awake();
        // Keeps the host object across scene loads, so coroutines started here are not cut off by
        // a scene change.
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator AwaitCoroutine(YieldInstruction coroutine, Action onFinish)
    {
	    yield return coroutine;
	    if (onFinish != null) onFinish();
    }

    private IEnumerator AwaitCoroutine(Coroutine coroutine, Action onFinish)
    {
	    yield return coroutine;
	    if (onFinish != null) onFinish();
    }

	private Coroutine AddCoroutine(string type, IEnumerator coroutine)
	{
		if (!_coroutines.ContainsKey(type))
			_coroutines.Add(type, new List<IEnumerator>());

		_coroutines[type].Add(coroutine);

		var corou = StartCoroutine(coroutine);
		// Removes the enumerator from its group once it finishes, so stopping the group later only
		// touches live entries.
		Await(corou, () =>
		{
			_coroutines[type].Remove(coroutine);
		});

		return corou;

	}

	private void StopCoroutines(string type)
	{
		if (_coroutines.ContainsKey(type) == false)
		{
			Debug.Log("No coroutines of " + type + ". Nothing to stop.");
			return;

		}

		// Iterates a copy because each pass removes from the live list. StopCoroutine is given the
		// same enumerator instance that was started.
		foreach (var corou in _coroutines[type].ToList())
		{

			_coroutines[type].Remove(corou);
			StopCoroutine(corou);

		}

	}
}
