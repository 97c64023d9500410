/*
 * Tweens a Vector3 property linearly between two vectors, one component at a time, writing it
 * through PropertyAction's Value.
 */
using UnityEngine;

namespace Dramevio.Core {
	public class Vector3Action : PropertyAction<Vector3>
	{
		#region Constructor
		
		public Vector3Action() : base()
		{
		}
		#endregion
		protected Vector3 _delta;
		
		#region Init
		public override bool InitWithDuration (string propertyName, object invoker, float aDuration, Vector3 from, Vector3 to)
		{
			if (base.InitWithDuration(propertyName, invoker, aDuration, from, to))
			{
				_delta = to - from;
				
				return true;
			}
			
			return false;
		}
		#endregion
		
		#region Super methods
		
		public override void Update (float time)
		{
			// Example: from (0,0,0) to (2,4,6) at time 0.5 gives (1,2,3); time 1 lands exactly on
			// to.
			Value = _from + _delta * time;
		}
		
		public override SingleAction Reverse()
		{
			// Returns a fresh action with the endpoints swapped and the same duration.
			return Create(_propertyName, _invoker, Duration, _to, _from);
		}
		
		protected void Copy(Vector3Action action)
		{
			base.Copy(action);
			
			// Copies this action's settings into the given action, which recomputes its delta.
			action.InitWithDuration(_propertyName, _invoker, Duration, _from, _to);
		}
		#endregion
		#region Static

		public static Vector3Action Create (string propertyName, object invoker, float aDuration, Vector3 from, Vector3 to)
		{
			Vector3Action action = new Vector3Action();
			action.InitWithDuration(propertyName, invoker, aDuration, from, to);
			return action;
		}
		#endregion
	}
}
