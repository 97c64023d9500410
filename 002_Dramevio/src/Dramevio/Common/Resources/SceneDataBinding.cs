/*
 * Copies one property value between two components, found by reflection, each time UpdateBinding
 * runs. bindingType sets the direction: source to target, target to source, or two-way. In two-way
 * mode, prevValue holds the last synced value, and whichever side now differs from it is copied to
 * the other side.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Dramevio.Common.Resources
{
    public class SceneDataBinding : DataBindingBehaviour
    {
        /// <summary>
        /// Holds the last value synced in two-way mode. Null means there is no baseline yet.
        /// </summary>
        private object prevValue;
        private Component _sourceComp;
        private string _sourceProp;
        private DataBindingType bindingType;

        public override bool UpdateBinding()
        {
            // If either component or either property name is missing, nothing is copied, but the
            // call still returns true.
            if (this.targetComp && !string.IsNullOrEmpty(this.targetProp) && this._sourceComp && !string.IsNullOrEmpty(this._sourceProp))
            {
                var targetType = this.targetComp.GetType();
                var sourceType = this._sourceComp.GetType();

                // The names must match public instance properties, because GetProperty returns
                // null for any other name.
                PropertyInfo targetProperty = targetType.GetProperty(this.targetProp);
                PropertyInfo sourceProperty = sourceType.GetProperty(this._sourceProp);

                if (this.bindingType == DataBindingType.OneWayToTarget)
                {
                    object srcVal = sourceProperty.GetValue(this._sourceComp, null);
                    targetProperty.SetValue(this.targetComp, srcVal, null);
                }
                else if (this.bindingType == DataBindingType.OneWayToSource)
                {
                    object targetVal = targetProperty.GetValue(this.targetComp, null);
                    sourceProperty.SetValue(this._sourceComp, targetVal, null);
                }
                else if (this.bindingType == DataBindingType.TwoWay)
                {
                    if (this.prevValue != null)
                    {
                        // If both sides changed since the last sync, the source check runs first,
                        // so the source overwrites the target. For example, with baseline 5,
                        // source 7 and target 6, the target becomes 7 and the baseline becomes 7.
                        object targetVal = targetProperty.GetValue(this.targetComp, null);
                        object srcVal = sourceProperty.GetValue(this._sourceComp, null);
                        // A null current value counts as a change from the baseline.
                        if (!object.Equals(srcVal, this.prevValue))
                        {
                            object newSrcVal = sourceProperty.GetValue(this._sourceComp, null);
                            targetProperty.SetValue(this.targetComp, newSrcVal, null);
                            this.prevValue = newSrcVal;
                        }
                        else if (!object.Equals(targetVal, this.prevValue))
                        {
                            object newTargetVal = targetProperty.GetValue(this.targetComp, null);
                            sourceProperty.SetValue(this._sourceComp, newTargetVal, null);
                            this.prevValue = newTargetVal;
                        }
                    }
                    else
                    {
                        // On the first pass, the source value seeds both the target and the
                        // baseline. If that value is null, the baseline stays null, so the next
                        // call repeats this step.
                        object srcVal = sourceProperty.GetValue(this._sourceComp, null);
                        targetProperty.SetValue(this.targetComp, srcVal, null);
                        this.prevValue = srcVal;
                    }
                }
            }

            return true;
        }
    }
}
