// Part of the Unity stand-in for scene and prefab content: a blank object (a placeholder the scene stand-in
// made, a prefab loaded as art, or a copy of either) was made in the editor with whatever components the
// code expects of it, which are not written anywhere here. So it carries each component the code asks it
// for: asked for one it lacks, it gets it, filled as a scene placeholder is (see SceneBuilder); asked for a
// child it lacks (Transform.GetChild), it gets blank children up to that one. A search up the parents
// grows one only when no parent has it; stand-ins probing for an optional companion use Existing, which
// never grows. The prefab of a factory (a GameObject field of a component named <X>Controller, as the
// game names its widget factories) asked for a base type of an <X> carries an <X>; that object is then known
// to be the factory's prefab (unless it is itself a copy). A prefab is an asset in no scene: as in Unity, it
// is not active in the hierarchy, so no search finds it or its components and they get no messages.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        internal bool Blank;
        internal Type BlankOwner;
        internal bool Cloned;
        internal bool Asset;

        internal Component Existing(Type type)
        {
            return Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c));
        }

        private Component Grow(Type type)
        {
            if (!Blank || Destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) return null;
            var made = BlankOwner == null || !BlankOwner.Name.EndsWith("Controller") ? null : BlankOwner.Assembly.GetTypes()
                .FirstOrDefault(t => t.Name + "Controller" == BlankOwner.Name && type.IsAssignableFrom(t) && !t.IsAbstract);
            Asset |= made != null && !Cloned;
            var component = AddComponentInternal(made ?? type, false);
            SceneManagement.SceneBuilder.Fill(component);
            if (activeInHierarchy) EngineLoop.ActivationChanged(this, true);
            return component;
        }
    }
}
