using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// A surface objects can be dragged onto and tapped. While enabled its colliders are on, on the
    /// surface layer, and a tap on one of them raises OnSimpleTap.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Surface")]
    public class SurfaceProperty : ObjectProperty
    {
        public const string SURFACE_LAYER_NAME = "Surface";

        public List<Collider> colliders = new List<Collider>();

        public event EventHandler<DragProperty.DraggableEventArgs> OnSimpleTap;

        /// <summary>
        /// The world corners of the colliders' boxes, the outline a drag off the surface snaps back to.
        /// </summary>
        public IEnumerable<Vector3> Points
        {
            get { return colliders.SelectMany(Corners); }
        }

        private void OnEnable()
        {
            int layer = LayerMask.NameToLayer(SURFACE_LAYER_NAME);
            foreach (var surfaceCollider in colliders)
            {
                surfaceCollider.enabled = true;
                surfaceCollider.gameObject.layer = layer;
            }

            EasyTouch.On_SimpleTap += On_SimpleTap;
        }

        private void OnDisable()
        {
            foreach (var surfaceCollider in colliders)
            {
                surfaceCollider.enabled = false;
            }

            EasyTouch.On_SimpleTap -= On_SimpleTap;
        }

        private void On_SimpleTap(Gesture gesture)
        {
            var picked = gesture.GetCurrentPickedObject();
            if (picked != null && OnSimpleTap != null && colliders.Any(c => c.gameObject == picked))
            {
                OnSimpleTap(this, new DragProperty.DraggableEventArgs { gesture = gesture, property = this });
            }
        }

        private static IEnumerable<Vector3> Corners(Collider surfaceCollider)
        {
            var box = surfaceCollider as BoxCollider;
            var t = box != null ? box.transform : null;
            var bounds = surfaceCollider.bounds;
            var center = box != null ? box.center : bounds.center;
            var half = (box != null ? box.size : bounds.size) * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                var corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                yield return t != null ? t.TransformPoint(corner) : corner;
            }
        }
    }
}
