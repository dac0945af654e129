using System.Collections.Generic;
using UnityEngine;

using JObject = EvteLio.Tx.JObjectSerialization.JObject;
using JArray = EvteLio.Tx.JObjectSerialization.JArray;
using JValue = EvteLio.Tx.JObjectSerialization.JValue;
using EvteLio.Tx.JObjectSerialization;

using EvteLio.Tx.View;
using EvteLio.Lua;

namespace EvteLio.Tx.GameLogic
{
    /// <summary>
    /// A wrapper class for the more complex events occurring in the game. Event consists of a type that has to correspond to the GameEvents.
    /// </summary>
    [System.Serializable]
    public class EventTrigger : Trigger
    {
        public EventType eventType=EventType.OnZoneEnter;
        public TriggerView view;

        public EventTrigger():base()
        {
        }

        public override void Serialize(Dictionary<string, object> data)
        {
            base.Serialize(data);
            
            data.Add("eventType", eventType);
        }

        /// <summary>
        /// eventType must be read before base.Deserialize. The base call registers the trigger,
        /// which files it under eventType.
        /// </summary>
        public override void Deserialize(JObject data)
        {
            eventType = data.GetValue("eventType").As<EventType>();

            base.Deserialize(data);
        }
	}
}
