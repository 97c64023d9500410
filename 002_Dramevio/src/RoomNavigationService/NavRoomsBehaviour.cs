using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoomNavigationService
{
    /// <summary>
    /// The rooms of a scene the learner can move between, each with its areas, by key and icon.
    /// </summary>
    public class NavRoomsBehaviour : MonoBehaviour
    {
        [Serializable]
        public class Area
        {
            public string areaKey;
            public string areaIcon;
        }

        [Serializable]
        public class Room
        {
            public string roomKey;
            public string roomIcon;
            public List<Area> areas = new List<Area>();
        }

        [SerializeField]
        private List<Room> _rooms = new List<Room>();

        public List<Room> Rooms
        {
            get { return _rooms; }
        }
    }
}
