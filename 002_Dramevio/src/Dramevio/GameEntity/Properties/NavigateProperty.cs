/*
 * Exposes a RoomNavigationService.NavRoomsBehaviour value, set through serialization, as a
 * read-only property for other code to read.
 */
using Dramevio.ApplicationProfile.Services;
using Dramevio.GameEntity.Core;
using UnityEngine;

namespace Dramevio.GameEntity.Properties 
{
    [AddComponentMenu("Game Object Behaviour/Properties/Navigate")]
    public class NavigateProperty : ObjectProperty
    {
        [SerializeField]
        private RoomNavigationService.NavRoomsBehaviour _rooms;
        
        public RoomNavigationService.NavRoomsBehaviour Rooms
        {
            get { return _rooms; }
        }
    }    
}
