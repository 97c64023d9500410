/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace Dramevio.UI {

	public class TrolleyItemViewController: MonoBehaviour
	{
	}
}
