using System.Collections.Generic;
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// A path of points an object can be dragged along, from the first point to the last.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Spline Surface")]
    public class SplineSurfaceProperty : ObjectProperty
    {
        public List<Transform> points = new List<Transform>();

        /// <summary>
        /// The sum of the squared lengths of the segments.
        /// </summary>
        public float GetTotalLengthSqr()
        {
            float total = 0f;
            for (int i = 0; i < points.Count - 1; i++)
            {
                total += (points[i + 1].position - points[i].position).sqrMagnitude;
            }

            return total;
        }
    }
}
