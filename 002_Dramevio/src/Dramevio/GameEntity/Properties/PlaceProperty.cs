using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// Named places on an object: zones, each with named points.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Place")]
    public class PlaceProperty : ObjectProperty
    {
        [Serializable]
        public class NavPoint
        {
            public string pointKey;
            public Transform pointTransform;
        }

        [Serializable]
        public class NavZone
        {
            public string zoneKey;
            public List<NavPoint> points = new List<NavPoint>();

            /// <summary>
            /// Null if the zone has no point of that key.
            /// </summary>
            public NavPoint GetNavPoint(string pointKey)
            {
                return points.FirstOrDefault(point => point.pointKey == pointKey);
            }
        }

        public List<NavZone> zones = new List<NavZone>();

        /// <summary>
        /// Null if the object has no zone of that key.
        /// </summary>
        public NavZone GetNavZone(string zoneKey)
        {
            return zones.FirstOrDefault(zone => zone.zoneKey == zoneKey);
        }
    }
}
