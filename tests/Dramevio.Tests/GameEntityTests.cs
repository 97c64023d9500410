/*
 * Drives GameEntity properties with simulated touches and frames. A camera from MainCamera(5) maps
 * world points to screen points, Entity builds each object as a prefab leaves it, and EasyTouch
 * finger calls drag a cup over a table or along a rail and tap a surface. Other tests check
 * substate progress, highlight pulsing and the player motor's chained moves.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Core;
using Dramevio.GameEntity.Properties;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class GameEntityTests : World
    {
        /// <summary>
        /// Set in the constructor. Screen uses it to turn world points into touch positions.
        /// </summary>
        private readonly Camera _camera;

        public GameEntityTests()
        {
            // The spline test's expected points assume this camera's view comes from (0, 5, 0).
            _camera = MainCamera(5);
        }

        /// <summary>
        /// Records each SetState call as text: the state followed by the instant flag or the
        /// progress value.
        /// </summary>
        private class StateRecorder : GameObjectStateController
        {
            public readonly List<string> calls = new List<string>();
            public override void SetState(string state, bool instant) { calls.Add(state + " " + instant); }
            public override void SetState(string state, float progress) { calls.Add(state + " " + progress); }
        }

        /// <summary>An entity as a prefab leaves it: fields set before it wakes, a box collider unless size is zero.</summary>
        private static T Entity<T>(string name, Vector3 position, Vector3 size, System.Action<T, BoxCollider> setup = null) where T : ObjectProperty
        {
            BoxCollider box;
            var behaviour = SceneObject(name, position, size, out box);
            var property = behaviour.gameObject.AddComponent<T>();
            behaviour.properties = new List<ObjectProperty> { property };
            if (setup != null) setup(property, box);
            behaviour.gameObject.SetActive(true);
            return property;
        }

        /// <summary>
        /// Converting to Vector2 drops the depth that WorldToScreenPoint returns.
        /// </summary>
        private Vector2 Screen(float x, float y, float z)
        {
            return _camera.WorldToScreenPoint(new Vector3(x, y, z));
        }

        private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            // Compares by distance under the tolerance and prints both vectors to 4 decimals on
            // failure.
            Assert.True((expected - actual).magnitude < tolerance, string.Format("expected {0:F4} {1:F4} {2:F4}, got {3:F4} {4:F4} {5:F4}", expected.x, expected.y, expected.z, actual.x, actual.y, actual.z));
        }

        private DragProperty Cup(Vector3 position)
        {
            // A 0.4-unit cube whose own box collider is the collider it drags by. Rotation is
            // turned off.
            var cup = Entity<DragProperty>("cup", position, new Vector3(0.4f, 0.4f, 0.4f), (d, box) => d.dragCollider = box);
            cup.useRotation = false;
            return cup;
        }

        private static SurfaceProperty Table()
        {
            // A 4 x 0.1 x 4 table at the origin, so its top is at y 0.05 and its edges at x and z
            // of plus or minus 2.
            return Entity<SurfaceProperty>("table", Vector3.zero, new Vector3(4, 0.1f, 4), (s, box) => s.colliders.Add(box));
        }

        [Fact]
        public void DragMovesTheObjectOntoTheSurfaceUnderTheFinger()
        {
            var table = Table();
            var cup = Cup(new Vector3(0, 0.3f, 0));
            cup.SetDragMode(DragProperty.DragModes.PickUpOutOfSurface, new List<SurfaceProperty> { table });
            int ended = 0;
            cup.OnDragEnd += (s, e) => ended++;

            // The finger goes down on the cup, makes a short move, then moves to and lifts at (1,
            // 0.05, 1) on the table's top.
            EasyTouch.FingerDown(Screen(0, 0.3f, 0));
            EasyTouch.FingerMove(Screen(0.16f, 0.3f, 0));
            EasyTouch.FingerMove(Screen(1, 0.05f, 1));
            EasyTouch.FingerUp(Screen(1, 0.05f, 1));

            AssertNear(new Vector3(1, 0.05f, 1), cup.transform.position);
            Assert.Equal(1, ended);
            // The drag collider is enabled again once the drag ends, and OnDragEnd is raised
            // exactly once.
            Assert.True(cup.dragCollider.enabled);
        }

        [Fact]
        public void DragPastTheSurfaceEdgeKeepsTheObjectOnTheEdge()
        {
            var table = Table();
            var cup = Cup(new Vector3(0, 0.3f, 0));
            cup.SetDragMode(DragProperty.DragModes.PickUpOutOfSurface, new List<SurfaceProperty> { table });

            EasyTouch.FingerDown(Screen(0, 0.3f, 0));
            EasyTouch.FingerMove(Screen(0.16f, 0.3f, 0));
            EasyTouch.FingerMove(Screen(3, 0.05f, 0.5f));
            EasyTouch.FingerUp(Screen(3, 0.05f, 0.5f));

            // The edge point lies as far along the edge as the touch lies between the corners' bisectors:
            // at x = 3 they span z -3..3, so z 0.5 maps to -2 + 4 * 3.5 / 6.
            AssertNear(new Vector3(2, 0.05f, 1f / 3f), cup.transform.position, 0.03f);
        }

        [Fact]
        public void DragAlongASplineFollowsItsSegmentsAroundTheCorner()
        {
            // A zero size gives the rail no box collider. Its points form an L from the origin to
            // (2, 0, 0) and then to (2, 0, 2).
            var rail = Entity<SplineSurfaceProperty>("rail", Vector3.zero, Vector3.zero, (s, box) =>
            {
                foreach (var p in new[] { Vector3.zero, new Vector3(2, 0, 0), new Vector3(2, 0, 2) })
                    s.points.Add(new GameObject("point") { transform = { position = p } }.transform);
            });
            var cup = Cup(Vector3.zero);
            cup.SetDragMode(DragProperty.DragModes.SplineMovement, rail);

            EasyTouch.FingerDown(Screen(0, 0, 0));
            EasyTouch.FingerMove(Screen(0.16f, 0, 0));
            EasyTouch.FingerMove(Screen(1.2f, 0, 0.3f));
            // The rail point nearest the slanted view ray from (0, 5, 0) through the touched point.
            AssertNear(new Vector3(1.2f * 25f / 25.09f, 0, 0), cup.transform.position);
            EasyTouch.FingerMove(Screen(2.4f, 0, 1.5f));
            EasyTouch.FingerUp(Screen(2.4f, 0, 1.5f));

            // The same rule applies on the second segment. The ray toward (2.4, 0, 1.5) comes
            // nearest the line x = 2, y = 0 at t = 29.8 / 30.76 along it, so z = 1.5 t.
            AssertNear(new Vector3(2, 0, 1.5f * 29.8f / 30.76f), cup.transform.position);
        }

        [Fact]
        public void TapOnASurfaceIsReportedByThatSurfaceOnly()
        {
            var table = Table();
            var taps = new List<object>();
            table.OnSimpleTap += (s, e) => taps.Add(s);

            // Only the first tap lands on the table. (3, 0, 3) lies outside its 2-unit half-width,
            // and the third tap comes after the component is disabled.
            EasyTouch.FingerDown(Screen(1, 0.05f, 1));
            EasyTouch.FingerUp(Screen(1, 0.05f, 1));
            EasyTouch.FingerDown(Screen(3, 0, 3));
            EasyTouch.FingerUp(Screen(3, 0, 3));
            table.enabled = false;
            EasyTouch.FingerDown(Screen(1, 0.05f, 1));
            EasyTouch.FingerUp(Screen(1, 0.05f, 1));

            Assert.Equal(new object[] { table }, taps);
        }

        [Fact]
        public void SubstateProgressReachesTheStateControllersClamped()
        {
            StateRecorder recorder = null;
            var curtain = Entity<SubstateProperty>("curtain", Vector3.zero, Vector3.zero, (s, box) =>
            {
                var behaviour = s.GetComponent<GameObjectBehaviour>();
                recorder = s.gameObject.AddComponent<StateRecorder>();
                // The entity gets one state, "open", and UpdateStateControllers lets the recorder
                // join as a state controller.
                behaviour.objectStates = new[] { "open" };
                behaviour.UpdateStateControllers();
                s.state = "open";
            });

            curtain.RelativeValue = 0.25f;
            // 1.5 is clamped to 1, both in the value passed to the controller and in RelativeValue
            // itself.
            curtain.RelativeValue = 1.5f;

            Assert.Equal(new[] { "open 0.25", "open 1" }, recorder.calls);
            Assert.Equal(1f, curtain.RelativeValue);
        }

        [Fact]
        public void HighlightPulsesUpToHalfAlphaAndClearsWhenTurnedOff()
        {
            // Reflection fills the private _renderers field with one Renderer added to the lamp.
            var lamp = Entity<HighlightProperty>("lamp", Vector3.zero, Vector3.zero, (h, box) =>
                typeof(HighlightProperty).GetField("_renderers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(h, new List<Renderer> { h.gameObject.AddComponent<Renderer>() }));
            // After the lamp wakes, the renderer's last shared material is the highlight material,
            // identified here by its shader name.
            var material = lamp.GetComponent<Renderer>().sharedMaterials.Last();
            Assert.Equal("HK/Highlight", material.shader.name);

            lamp.TurnOn(Color.red);
            var alphas = new List<float>();
            // Over 30 frames the alpha peaks at 0.5 (to 2 decimals) and dips below 0.05. TurnOff
            // then sets it to 0.
            for (int i = 0; i < 30; i++)
            {
                Frames(1);
                alphas.Add(material.color.a);
            }
            lamp.TurnOff();

            Assert.Equal(0.5f, alphas.Max(), 2);
            Assert.True(alphas.Min() < 0.05f);
            Assert.Equal(0f, material.color.a);
        }

        [Fact]
        public void PlayerMotorReachesItsTargetAfterASecondThenCallsBack()
        {
            var player = new GameObject("player").AddComponent<PlayerMotor>();
            var view = new GameObject("view").transform;
            view.position = new Vector3(3, 1, 0);
            view.rotation = Quaternion.Euler(0, 90, 0);
            // One frame lets the motor start before Follow is called.
            Frames(1);
            bool done = false;

            player.Follow(view, () => done = true);
            Frames(5);
            Assert.False(done);
            // After 5 frames the move toward x = 3 is under way but unfinished. After 11 frames it
            // has arrived and called back.
            Assert.InRange(player.transform.position.x, 1.5f, 2.9f);
            Frames(6);

            Assert.True(done);
            AssertNear(view.position, player.transform.position);
            Assert.True(Quaternion.Angle(view.rotation, player.transform.rotation) < 0.01f);

            // A callback may go on to another move, which calls back in its turn.
            var door = new GameObject("door").transform;
            bool back = false;
            // The door stays at the origin. The first callback starts a move back to view, and 23
            // frames cover both moves and the second callback.
            player.Follow(door, () => player.Follow(view, () => back = true));
            Frames(23);
            Assert.True(back);
        }
    }
}
