/*
 * Tweens a float property between two values by linear interpolation, writing it through
 * PropertyAction's Value.
 */
using UnityEngine;

namespace Dramevio.Core {
	public class FloatAction : PropertyAction<float>
	{
		#region Constructor
		
		public FloatAction() : base()
		{
		}
		#endregion
		protected float _delta;
		
		#region Init
		public override bool InitWithDuration (string propertyName, object invoker, float aDuration, float from, float to)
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
			// Example: from 2 to 10 at time 0.25 gives 2 + 8 × 0.25 = 4. Time 0 gives from, and
			// time 1 gives to.
			Value = _from + _delta * time;
		}
		
		public override SingleAction Reverse()
		{
			// Returns a new action over the same duration with from and to swapped.
			return Create(_propertyName, _invoker, Duration, _to, _from);
		}
		
		protected void Copy(FloatAction action)
		{
			base.Copy(action);
			
			action.InitWithDuration(_propertyName, _invoker, Duration, _from, _to);
		}
		#endregion
		#region Static

		public static FloatAction Create (string propertyName, object invoker, float aDuration, float from, float to)
		{
			FloatAction action = new FloatAction();
			action.InitWithDuration(propertyName, invoker, aDuration, from, to);
			return action;
		}
		#endregion
	}
}
