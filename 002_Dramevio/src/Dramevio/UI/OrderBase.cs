/*
 * Declares an empty component type with no fields or behavior.
 */
using UnityEngine;

namespace Dramevio.UI
{
	public class OrderBase : MonoBehaviour
	{
	}
}
