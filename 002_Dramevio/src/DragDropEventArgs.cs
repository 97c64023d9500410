/*
 * Event data that carries one GameObject, null until a sender sets it.
 */
using UnityEngine;

public class DragDropEventArgs : System.EventArgs
{
	public GameObject go = null;
}
