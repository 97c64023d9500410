/*
 * Tweens a Vector2 property linearly between two vectors, one component at a time, writing it
 * through PropertyAction's Value.
 */
using UnityEngine;

namespace Dramevio.Core {
	public class Vector2Action : PropertyAction<Vector2>
	{
		#region Constructor
		
		public Vector2Action() : base()
		{
		}
		#endregion
		protected Vector2 _delta;
		
		#region Init
		public override bool InitWithDuration (string propertyName, object invoker, float aDuration, Vector2 from, Vector2 to)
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
			// Example: from (0,0) to (4,2) at time 0.5 gives (2,1).
			Value = _from + _delta * time;
		}
		
		public override SingleAction Reverse()
		{
			// Returns a fresh action with the endpoints swapped and the same duration.
			return Create(_propertyName, _invoker, Duration, _to, _from);
		}
		
		protected void Copy(Vector2Action action)
		{
			base.Copy(action);
			
			// Copies this action's settings into the given action, which recomputes its delta.
			action.InitWithDuration(_propertyName, _invoker, Duration, _from, _to);
		}
		#endregion
		#region Static

		public static Vector2Action Create (string propertyName, object invoker, float aDuration, Vector2 from, Vector2 to)
		{
			Vector2Action action = new Vector2Action();
			action.InitWithDuration(propertyName, invoker, aDuration, from, to);
			return action;
		}
		#endregion
	}
}
