/*
 * Abstracts how the IoC code gets a GameObject from a path string.
 */
using UnityEngine;

namespace UnityIoC.Finders
{
	public interface IGameObjectFinder
	{
		GameObject Find(string path);
	}
}
