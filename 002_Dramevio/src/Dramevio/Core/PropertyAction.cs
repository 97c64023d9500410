/*
 * Base for actions that drive a named property on an object over a duration. InitWithDuration
 * stores the name, the object and the endpoints. StartWithTarget resolves the property's getter
 * and setter by reflection, and Value goes through them, so Value works only after start.
 */
using UnityEngine;
using System.Reflection;

namespace Dramevio.Core {
	public abstract class PropertyAction<TPropertyType> : ActionInterval
	{
		#region Constructor
		
		protected PropertyAction() : base()
		{
		}
		#endregion
		protected string _propertyName;
		protected object _invoker;
		
		protected MethodInfo _setter;
		protected MethodInfo _getter;
		protected TPropertyType _from;
		protected TPropertyType _to;
		
		protected TPropertyType Value
		{
			get
			{
				return (TPropertyType)_getter.Invoke(_invoker, null);
			}
			set
			{
				_setter.Invoke(_invoker, new object[]{value});
			}
		}
		
		public virtual bool InitWithDuration (string propertyName, object invoker, float aDuration, TPropertyType from, TPropertyType to)
		{
			if (base.InitWithDuration(aDuration))
			{
				_propertyName = propertyName;
				_invoker = invoker;
				_from = from;
				_to = to;
				
				return true;
			}
			
			return false;
		}
		
		// super methods
		public override void StartWithTarget (GameObject aTarget)
		{
			base.StartWithTarget (aTarget);

			// cache setter and getter methods
			PropertyInfo propertyInfo = _invoker.GetType().GetProperty(_propertyName);
			_setter = propertyInfo.GetSetMethod();
			_getter = propertyInfo.GetGetMethod();
		}
		
		protected void Copy(PropertyAction<TPropertyType> action)
		{
			base.Copy(action);
			
			action.InitWithDuration(_propertyName, _invoker, Duration, _from, _to);
		}
	}
}
