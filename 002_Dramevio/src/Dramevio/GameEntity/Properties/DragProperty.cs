/*
 * Lets a touch drag an object. While enabled it listens to EasyTouch drag and tap events and keeps
 * only gestures whose picked object is the drag collider's game object. For each of those it
 * raises its own event with the gesture attached. Movement is handed to the controller set by
 * SetDragMode. That controller is initialized at each drag start and told to update on each drag
 * step. One controller puts the target where the touch ray meets a list of surfaces, searching
 * inward from their screen-space hull when the ray misses. The other snaps the target to the
 * nearest point on a spline.
 */
using UnityEngine;
using System.Collections.Generic;
using Dramevio.GameEntity.Core;
using System.Linq;

namespace Dramevio.GameEntity.Properties
{
    [AddComponentMenu("Game Object Behaviour/Properties/Drag")]
    public class DragProperty : ObjectProperty
    {
        /// <summary>
        /// Picks which controller SetDragMode builds. Each SetDragMode overload acts on only one of
        /// these values and leaves the current controller in place for the other.
        /// </summary>
        public enum DragModes
        {
            PickUpOutOfSurface,
            SplineMovement,
        }

        /// <summary>
        /// A gesture must pick this collider's game object to start a drag or count as a tap. The
        /// collider is switched off while a drag is running and while the component is disabled.
        /// </summary>
        public Collider dragCollider;
        /// <summary>
        /// Read only when SetDragMode builds a controller: true moves goBehaviour's transform,
        /// false moves this component's own transform.
        /// </summary>
        public bool moveGoBehaviour = true;
        /// <summary>
        /// When false, drags still raise their events but the controller is never asked to move the
        /// target.
        /// </summary>
        public bool useMotion = true;
        public bool useRotation = true;
        /// <summary>
        /// Distance the free controller pulls the target back along the touch ray from the surface
        /// hit, toward the camera.
        /// </summary>
        public float offsetFromSurface;
        
        public event System.EventHandler<DraggableEventArgs> OnDragStart;
        public event System.EventHandler<DraggableEventArgs> OnDrag;
        public event System.EventHandler<DraggableEventArgs> OnDragEnd;
        public event System.EventHandler<DraggableEventArgs> OnSimpleTap;
        
        private DragMovementController _movementController;
        /// <summary>
        /// EasyTouch raises drag and drag-end events for any drag, so this flag limits On_Drag and
        /// On_DragEnd to drags that began on dragCollider.
        /// </summary>
        private bool _isDragged;

        #region Unity Events
        private void OnEnable()
        {
            dragCollider.enabled = true;
            dragCollider.gameObject.layer = LayerMask.NameToLayer(SurfaceProperty.SURFACE_LAYER_NAME);
            GameObjectBehaviour go = goBehaviour ? goBehaviour : GetComponent<GameObjectBehaviour>();
            
            // Subscribing here and unsubscribing in OnDisable keeps the static EasyTouch events
            // from calling into a disabled component.
            EasyTouch.On_DragStart += On_DragStart;
            EasyTouch.On_Drag += On_Drag;
            EasyTouch.On_DragEnd += On_DragEnd;
            EasyTouch.On_SimpleTap += On_SimpleTap;
        }

        /// <summary>
        /// Builds a SplineMovementController for the given spline, replacing any earlier
        /// controller. If moveGoBehaviour is true, goBehaviour must already be set.
        /// </summary>
        public void SetDragMode(DragModes mode, SplineSurfaceProperty draggableSurfaceProperty)
        {
            Transform target = moveGoBehaviour ? goBehaviour.transform : transform;
            if (mode == DragModes.SplineMovement)
            {
                _movementController = new SplineMovementController(target, draggableSurfaceProperty);
            }
        }

        /// <summary>
        /// Builds a FreeMovementController over the given surfaces, replacing any earlier
        /// controller. Its surface caches are filled on the first drag start, not here.
        /// </summary>
        public void SetDragMode(DragModes mode, List<SurfaceProperty> draggableSurfaceProperty)
        {
            Transform target = moveGoBehaviour ? goBehaviour.transform : transform;
            if (mode == DragModes.PickUpOutOfSurface)
            {
                _movementController = new FreeMovementController(target, useRotation, offsetFromSurface, dragCollider, draggableSurfaceProperty);
            }
        }

        private void OnDisable()
        {
            dragCollider.enabled = false;
            EasyTouch.On_DragStart -= On_DragStart;
            EasyTouch.On_Drag -= On_Drag;
            EasyTouch.On_DragEnd -= On_DragEnd;
            EasyTouch.On_SimpleTap -= On_SimpleTap;
        }    
        #endregion
        #region Callbacks
        private void On_SimpleTap(Gesture gesture)
        {
            if (gesture.GetCurrentPickedObject() == dragCollider.gameObject && OnSimpleTap != null)
            {
                OnSimpleTap(this, new DraggableEventArgs { gesture = gesture, property = this });
            }
        }

        private void On_DragStart(Gesture gesture)
        {
            if (gesture.GetCurrentPickedObject() == dragCollider.gameObject)
            {
                _isDragged = true;
                if (_movementController != null)
                {
                    // Called on every drag start, but the free controller builds its caches only
                    // the first time.
                    _movementController.Initialize();
                }

                // A disabled collider is not hit by raycasts, so the surface rays cast during the
                // drag cannot hit the dragged object's own collider, which sits on the surface
                // layer.
                dragCollider.enabled = false;
                if (OnDragStart != null) 
                {
                    OnDragStart(this, new DraggableEventArgs { gesture = gesture, property = this });
                }
            }
        }

        private void On_Drag(Gesture gesture)
        {
            if (_isDragged)
            {
                UpdateDrag(gesture);
                
                if (OnDrag != null) 
                {
                    OnDrag(this, new DraggableEventArgs { gesture = gesture, property = this });
                }
            }
        }

        private void On_DragEnd(Gesture gesture)
        {
            if (_isDragged)
            {
                _isDragged = false;
                // Turning the collider back on lets the next touch pick the object again.
                dragCollider.enabled = true;
                if (OnDragEnd != null) 
                {
                    OnDragEnd(this, new DraggableEventArgs { gesture = gesture, property = this });
                }
            }
        }
        #endregion
        private void UpdateDrag(Gesture gesture)
        {
            if (useMotion)
            {
                _movementController.UpdateDrag(gesture);
            }
        }

        /// <summary>
        /// Payload of all four events: the EasyTouch gesture and the property that raised the
        /// event.
        /// </summary>
        public class DraggableEventArgs : System.EventArgs
        {
            public Gesture gesture;
            public ObjectProperty property;
        }

        /// <summary>
        /// Initialize runs at every drag start and UpdateDrag on each drag update while useMotion
        /// is true.
        /// </summary>
        private abstract class DragMovementController
        {
            public abstract void UpdateDrag(Gesture gesture);
            public virtual void Initialize() { }
        }
        
        /// <summary>
        /// Moves the target along the union of several surfaces. When the touch ray hits one of
        /// their colliders, the target goes there. When it misses, the touch is projected onto the
        /// nearest edge of the surfaces' screen-space convex hull, and the controller then searches
        /// inward for a surface collider.
        /// </summary>
        private class FreeMovementController : DragMovementController
        {
            /// <summary>
            /// Links a point's screen projection back to its index in _surfacePoints, so hull
            /// points found in screen space can be mapped to world positions.
            /// </summary>
            private struct Vertex
            {
                public Vector2 point;
                public int index;
            }
            
            private float _raycastDistance = Mathf.Infinity;
            
            private List<SurfaceProperty> _surfaces;
            private float _offsetFromSurface;
            private Vector3 _prevOffset;
            private Transform _target;
            private bool _useRotation;
            
            /// <summary>
            /// World points of every surface, in surface order. _availablePoints holds their screen
            /// projections at the same indices.
            /// </summary>
            private List<Vector3> _surfacePoints;
            private List<Vertex> _availablePoints;
            private List<Collider> _colliders;
            /// <summary>
            /// Convex hull of the projected points in screen space; it stays null when there are
            /// two or fewer surface points.
            /// </summary>
            private Vector2[] _projPoints;
            private List<KeyValuePair<Vector3, Vector3>> _surfaceEdges;

            public FreeMovementController(Transform target, bool useRotation, float offsetFromSurface, Collider dragCollider, List<SurfaceProperty> surfaces)
            {
                _target = target;
                _useRotation = useRotation;
                _offsetFromSurface = offsetFromSurface;
                _surfaces = surfaces;
            }

            /// <summary>
            /// The non-null _colliders check means caches are built once, at the first drag.
            /// Surface points and the camera view from that moment are used for all later drags.
            /// </summary>
            public override void Initialize()
            {
                if (_colliders != null)
                {
                    return;
                }
                
                _colliders = new List<Collider>();
                _availablePoints = new List<Vertex>();
                _surfacePoints = new List<Vector3>();
                _surfaceEdges = new List<KeyValuePair<Vector3, Vector3>>();
                foreach (var surface in _surfaces)
                {
                    if (surface.colliders != null)
                    {
                        _colliders.AddRange(surface.colliders);
                    }
                    
                    _surfacePoints.AddRange(surface.Points);
                }
                
                if (_surfacePoints.Count > 2)
                {
                    BuildConvexBoundary();
                }
            }

            /// <summary>
            /// A ray hit counts only if it lands on the surface layer and on a collider owned by
            /// one of this controller's surfaces. Anything else goes to the picked-up search.
            /// </summary>
            public override void UpdateDrag(Gesture gesture)
            {
                Ray ray = Camera.main.ScreenPointToRay (gesture.position);
                int surfaceLayer = 1 << LayerMask.NameToLayer(SurfaceProperty.SURFACE_LAYER_NAME);
                Debug.DrawRay(ray.origin, ray.direction);
                if (Physics.Raycast(ray, out var hit, _raycastDistance, surfaceLayer) && _colliders.Contains(hit.collider))
                {
                    MoveOnSurface(hit.point, hit.normal, ray);
                }
                else
                {
                    MovePickedUp(gesture);
                }
            }
            
            /// <summary>
            /// Projects the surface points to screen space and takes their hull. Each hull point is
            /// mapped back to its world point by finding the first Vertex with an equal screen
            /// point. World edges are then paired into a closed loop, for example four hull points
            /// give edges 0-1, 1-2, 2-3 and 3-0.
            /// </summary>
            private void BuildConvexBoundary()
            {
                var temp = BuildSurfaceWorldToScreenProjections();
                for (var i = 0; i < temp.Count; i++)
                {
                    _availablePoints.Add(new Vertex { index = i, point = temp[i] });
                }

                var projectionPoints = GrahamConvexHull.FindHull(temp.Select(v => new Vector2(v.x, v.y)).ToList());
                _projPoints = projectionPoints.ToArray();
                
                var worldPoints = projectionPoints.Select(pnt => _surfacePoints[_availablePoints.Find(p => p.point == pnt).index]).ToList();
                _surfaceEdges = new List<KeyValuePair<Vector3, Vector3>>(projectionPoints.Count);
                for (int i = 0; i < worldPoints.Count; i++)
                {
                    _surfaceEdges.Add(new KeyValuePair<Vector3, Vector3>(worldPoints[i], worldPoints[(i + 1) % worldPoints.Count]));
                }
            }
            
            /// <summary>
            /// Each point is clamped to the viewport before it is turned into screen space. A point
            /// at viewport x 1.3, for example, lands at x = Screen.width, so hull points never lie
            /// off screen.
            /// </summary>
            private List<Vector3> BuildSurfaceWorldToScreenProjections()
            {
                var camera = Camera.main;
                var result = new List<Vector3>();
                for (var i = 0; i < _surfacePoints.Count; i++)
                {
                    var viewport = camera.WorldToViewportPoint(_surfacePoints[i]);
                    viewport = new Vector3(
                        Mathf.Clamp01(viewport.x),
                        Mathf.Clamp01(viewport.y),
                        Mathf.Clamp01(viewport.z));
                    result.Add(camera.ViewportToScreenPoint(viewport));
                }

                return result;
            }

            /// <summary>
            /// Subtracting along the ray moves the target toward the camera: with offset 0.5,
            /// direction (0,0,1) and hit (2,0,10), the target ends at (2,0,9.5).
            /// LookRotation(-normal) turns the forward axis into the surface.
            /// </summary>
            private void MoveOnSurface(Vector3 position, Vector3 normal, Ray ray)
            {
                _prevOffset =  ray.direction * _offsetFromSurface;
                _target.position = position - _prevOffset;
                if (_useRotation)
                {
                    _target.rotation = Quaternion.LookRotation(-normal);
                }
            }

            /// <summary>
            /// Used when the touch misses every surface. It finds the nearest point on the screen
            /// hull edge, marches inward from it until a ray hits a surface collider, then bisects
            /// toward that collider's border and places the target there.
            /// </summary>
            private void MovePickedUp(Gesture g)
            {
                var nearestPointProj = BuildNearestTouchProjection(g.position);
                var inside = Math3d.PolyContainsPoint(_projPoints, g.position);
                // Both branches give a direction from the edge into the hull. Inside, the touch is
                // already inward of the edge point; outside, the edge point is inward of the
                // touch.
                var offset = inside ? g.position - nearestPointProj : nearestPointProj - g.position;
                // Step length is a fifth of the mean screen size; on a 1920x1080 screen that is
                // 0.2 * 1500 = 300 pixels.
                offset = offset.normalized * Mathf.Lerp(Screen.width, Screen.height, 0.5f) * 0.2f;
                nearestPointProj += offset.normalized;
                // Five attempts at most. The first probes from the edge point itself in steps of
                // offset. Each later attempt starts one offset in, steps by twice the offset, and
                // uses an offset doubled from the attempt before.
                for (var o = 0; o < 5; o++)
                {
                    if (FindCollider(nearestPointProj, offset, o == 0, out var start, out var end))
                    {
                        var ray = LocalizeCollider(start, end, out var rayToProperty);
                        MoveOnSurface(ray.point, ray.normal, rayToProperty);
                        break;
                    }
                    offset *= 2;
                }
            }

            /// <summary>
            /// For each hull edge, v and dir bisect the corner angles at its two ends. The touch
            /// belongs to an edge when it lies on different sides of those two bisectors, and among
            /// such edges the one nearest by segment distance wins. A line through the touch
            /// parallel to the edge meets the bisectors at pStart and pEnd. The touch's fraction of
            /// the way between them is carried onto the edge: a quarter of the way gives start +
            /// cap * 0.25.
            /// </summary>
            private Vector2 BuildNearestTouchProjection(Vector2 touchPosition)
            {
                var preStart = new Vector2();
                var postEnd = new Vector2();
                var start = new Vector2();
                var end = new Vector2();
                var cap = end - start;
                var hulCap = preStart - start + (end - start);
                var hulCap2 = postEnd - end + (start - end);
                var minDist = float.MaxValue;
                for (var i = 0; i < _projPoints.Length; i++)
                {
                    var point0 = _projPoints[i];
                    var point1 = _projPoints[(i + 1) % _projPoints.Length];
                    var point_1 = _projPoints[i <= 0 ? _projPoints.Length - 1 : i - 1];
                    var point2 = _projPoints[(i + 2) % _projPoints.Length];
                    
                    var v = (point_1 - point0).normalized + (point1 - point0).normalized;
                    var dir = (point2 - point1).normalized + (point0 - point1).normalized;
                    var a = Math3d.IsPointOnTheLeft(point0, point0 + v, touchPosition);
                    var b = Math3d.IsPointOnTheLeft(point1, point1 + dir, touchPosition);
                    var c = Math3d.GetShortestDistanceToSegment(point0, point1, touchPosition);
                    
                    if (a != b && c < minDist)
                    {
                        start = point0;
                        end = point1;
                        preStart = point_1;
                        postEnd = point2;
                        cap = end - start;
                        hulCap = v;
                        hulCap2 = dir;
                        minDist = c;
                    }
                }
                
                // These world points are used only to draw the chosen edge and its neighbours as
                // debug lines.
                var worldSc = _surfacePoints[_availablePoints.Find(p => p.point == start).index];
                var startWorld = _surfacePoints[_availablePoints.Find(p => p.point == end).index];
                var secondWorld = _surfacePoints[_availablePoints.Find(p => p.point == postEnd).index];
                var prewWorld = _surfacePoints[_availablePoints.Find(p => p.point == preStart).index];

                Debug.DrawLine(worldSc, startWorld, Color.blue);
                Debug.DrawLine(worldSc, prewWorld, Color.green);
                Debug.DrawLine(startWorld, secondWorld, Color.yellow);
                if (!Math3d.LineIntersectionPoint(out Vector2 pStart, start, start + hulCap, touchPosition, touchPosition + cap))
                {
                    Debug.LogError("Parallel lines! Invalid convex hull!");
                }
                
                if (!Math3d.LineIntersectionPoint(out Vector2 pEnd, end, end + hulCap2, touchPosition, touchPosition + cap))
                {
                    Debug.LogError("Parallel lines! Invalid convex hull!");
                }

                // k is a ratio of distances, so it is never negative, even for a touch outside the
                // pStart to pEnd span.
                var k = Vector3.Distance(touchPosition, pStart) / Vector3.Distance(pStart, pEnd);
                var tmp = start + cap * k;
                return tmp;
            }
            
            /// <summary>
            /// Marches a screen point in steps and makes at most 11 probes. It returns false once a
            /// probe reaches or crosses the viewport border. On a hit it returns the last missed
            /// point in preEnd and the hit point in end, bracketing the collider's border; a hit on
            /// the first probe gives preEnd equal to original.
            /// </summary>
            private bool FindCollider(Vector2 original, Vector2 offset, bool start, out Vector2 preEnd, out Vector2 end)
            {
                var preStart = original;
                var camera = Camera.main;
                var iterations = 0;
                var surfaceLayer = 1 << LayerMask.NameToLayer(SurfaceProperty.SURFACE_LAYER_NAME);
                preEnd = original;
                end = !start ? original + offset : original;
                while (iterations++ <= 10)
                {
                    var ray = camera.ScreenPointToRay(end);
                    var vp = (Vector2) camera.ScreenToViewportPoint(end);
                    if (vp.x <= 0 || vp.y <= 0 || vp.x >= 1 || vp.y >= 1) 
                    {
                        return false;
                    }
                    
                    if (Physics.Raycast(ray, out var h, _raycastDistance, surfaceLayer) && _colliders.Contains(h.collider))
                    {
                        preEnd = preStart;
                        return true;
                    }
                    preStart = end;
                    end = end + (!start ? offset * 2 : offset);
                }
                return false;
            }

            /// <summary>
            /// Bisects the bracket, keeping preEnd on the miss side and end on the hit side, until
            /// they are under one pixel apart, then casts at end. A 300-pixel bracket takes nine
            /// halvings, since 300 / 512 &lt; 1.
            /// </summary>
            private RaycastHit LocalizeCollider(Vector2 preEnd, Vector2 end, out Ray ray)
            {
                var camera = Camera.main;
                var mid = Vector2.Lerp(preEnd, end, 0.5f);
                var surfaceLayer = 1 << LayerMask.NameToLayer(SurfaceProperty.SURFACE_LAYER_NAME);
                ray = camera.ScreenPointToRay(mid);
                if (Vector2.Distance(preEnd, end) < 1)
                {
                    ray = camera.ScreenPointToRay(end);
                    Physics.Raycast(ray, out var hit, _raycastDistance, surfaceLayer);
                    return hit;
                }
                
                if (Physics.Raycast(ray, out var h, _raycastDistance, surfaceLayer) && _colliders.Contains(h.collider))
                {
                    return LocalizeCollider(preEnd, mid, out ray);
                }
                
                return LocalizeCollider(mid, end, out ray);
            }
        }
        
        /// <summary>
        /// For each pair of consecutive spline point transforms, it finds where the touch ray
        /// passes closest to that segment's line and clamps the result onto the segment. The target
        /// moves to the candidate nearest the ray; if no segment yields one, for example with fewer
        /// than two points, it moves to the world origin.
        /// </summary>
        private class SplineMovementController : DragMovementController
        {
            private SplineSurfaceProperty _surfaceProperty;
            private Transform _target;

            public SplineMovementController(Transform target, SplineSurfaceProperty spline)
            {
                _target = target;
                _surfaceProperty = spline;
            }

            public override void UpdateDrag(Gesture gesture)
            {
                Ray ray = Camera.main.ScreenPointToRay (gesture.position);
                Vector3 intersectPoint0, intersectPoint1;
                Vector3 closestPoint = Vector3.zero, resultPosition = Vector3.zero;
                var closestDistance = float.MaxValue;

                for (var index = 0; index < _surfaceProperty.points.Count - 1; index++)
                {
                    var currentPoint = _surfaceProperty.points[index].transform.position;
                    var nextPoint = _surfaceProperty.points[index + 1].transform.position;
                    if (Math3d.ClosestPointsOnTwoLines(out intersectPoint1, out intersectPoint0, currentPoint, nextPoint - currentPoint, ray.origin, ray.direction))
                    {
                        // intersectPoint1 is used as the point on the segment's line. When it
                        // falls outside the segment, the nearer end is taken instead.
                        closestPoint = Math3d.IsPointBetween(intersectPoint1, currentPoint, nextPoint) 
                            ? intersectPoint1 
                            : Math3d.GetClosestPoint(intersectPoint1, currentPoint, nextPoint);

                        // Squared distance to the ray's closest point is enough to rank
                        // candidates, so no square root is taken.
                        var sqrMagnitude = (closestPoint - intersectPoint0).sqrMagnitude;
                        if (sqrMagnitude < closestDistance) {
                            closestDistance = sqrMagnitude;
                            resultPosition = closestPoint;     
                        }
                    }
                }

                _target.transform.position = resultPosition;
            }
        }
    }
}
