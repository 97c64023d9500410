/*
 * Routes the end of a drag to one of four events by checking what the item was released over. The
 * hit object, or else its nearest ancestor with a drop-surface marker, is tested for order
 * components in a fixed priority. A release over nothing, or over an object with no marker, falls
 * through to the missing-surface event. After the events, the drag's touch state is reset.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class HKUIDragAndDropItem: UIDragDropItem
    {
        public delegate void DDISurfaceDrop(GameObject go);
	    public delegate void DDIOrderPlaceHolderDrop(OrderPlaceHolder oph);
	    public delegate void DDIDrop();
	    public event DDIDrop OnMissingSurfaceDrop;
	    public event DDIDrop OnOrderBaseDrop;
	    public event DDIOrderPlaceHolderDrop OnOrderPlaceHolderDrop;
	    public event DDISurfaceDrop OnSurfAreaDrop;
        /// <summary>
        /// Only the first matching category fires, so a surface under an OrderPlaceHolder that also
        /// carries OrderBase raises only OnOrderPlaceHolderDrop. Each event is null-checked, so a
        /// category with no subscriber does nothing, and the drop then goes unreported.
        /// </summary>
        protected override void OnDragDropRelease(GameObject surface)
        {
		    if (surface!=null)
		    {
                HKUIDragAndDropSurface hkddSurface = surface.GetComponent<HKUIDragAndDropSurface>();
                if (hkddSurface == null)
                    hkddSurface = NGUITools.FindInParents<HKUIDragAndDropSurface>(surface);
                if (hkddSurface != null)
                {
                    // Searches the surface object and its ancestors, while the two lookups below
                    // look only on the surface object itself.
                    OrderPlaceHolder oph = ((Component)hkddSurface).GetComponentInParent<OrderPlaceHolder>();
                    OrderBase lso = ((Component)hkddSurface).GetComponent<OrderBase>();
                    OrderDropArea orderdotzoneinscene = ((Component)hkddSurface).GetComponent<OrderDropArea>();
                    if ((bool)oph)
                    {
                        if (this.OnOrderPlaceHolderDrop != null)
                        {
                            this.OnOrderPlaceHolderDrop(oph);
                        }
                    }
                    else if ((bool)lso)
                    {
                        if (this.OnOrderBaseDrop != null)
                        {
                            this.OnOrderBaseDrop();
                        }
                    }
                    else if ((bool)orderdotzoneinscene)
                    {
                        if (this.OnSurfAreaDrop != null)
                        {
                            this.OnSurfAreaDrop(((Component)hkddSurface).gameObject);
                        }
                    }
                    else if (this.OnMissingSurfaceDrop != null)
                    {
                        this.OnMissingSurfaceDrop();
                    }
                }
                else if (OnMissingSurfaceDrop != null)
                {
                    OnMissingSurfaceDrop();
                }
            }
		    else if (OnMissingSurfaceDrop != null)
		    {
			    OnMissingSurfaceDrop();
		    }
            // Runs after every release, whichever event fired, clearing the tracked touch and
            // turning drag scrolling back on.
            mTouchID = int.MinValue;
            if (mDragScrollView != null)
                mDragScrollView.enabled = true;
        }
    }
}
