/*
 * On Awake, copies the inspector's logEvents flag into GameEventHandler's static setting, and it
 * exposes GameEventHandler's shared subscriber dictionary for viewing.
 */
using UnityEngine;
using System.Collections.Generic;
using GameEvent;

namespace GameEvent
{
    public class GameEventDebugger : MonoBehaviour
    {
        public bool logEvents;
         public  Dictionary<string, List<GameEventHandler.SubscribedMember>> subscribedMembers { get { return GameEventHandler.subscribedMembers;} }
        void Awake ()
        {
            Debug.Log("Test event debuger");
            GameEventHandler.logEvents = logEvents;
        }
    }							
}
