/*
 * Event payloads for navigation clicks. OrbitEventArgs defaults to no area and the Center orbit,
 * and its keys stay settable so forwarders can fill them in.
 */
using System;

public class TaskEventArgs : EventArgs
{
	public string taskKey;

	public TaskEventArgs(string taskKey)
	{
		this.taskKey = taskKey;
	}

	public string AreaKey { get; set; }
	public string RoomKey { get; set; }
}

public class OrbitEventArgs : EventArgs
{
	public OrbitState orbitState;

	public OrbitEventArgs(string roomKey, string areaKey = null, OrbitState state = OrbitState.Center)
	{
		RoomKey = roomKey;
		AreaKey = areaKey;
		orbitState = state;
	}

	public string RoomKey { get; set; }
	public string AreaKey { get; set; }
}
