/*
 * Scene object that owns an EventTrigger and the tile zones it reacts to. It links the trigger
 * back to itself on Awake and unregisters it from GameLogicManager on destroy. When serialized, it
 * stores the trigger's fields plus the tiles covered by its zones. On load, it rebuilds the
 * trigger and, for zone-enter triggers, the tile list.
 */
using System.Collections.Generic;

using UnityEngine;

using EvteLio.Tx.JObjectSerialization;
using EvteLio.Tx.View;

namespace EvteLio.Tx.GameLogic
{
    public class TriggerView : AssetView
    {
        public EventTrigger trigger;
        public TileZone[] tileZones;
        public TileZone.TilePosition[] tilePositions;

        protected void Awake()
        {
            trigger.view = this;
        }

        protected void OnDestroy()
        {
            GameLogicManager.Instance.UnregisterTrigger(trigger);
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> data = base.Serialize();

            trigger.Serialize(data);

            //Load the tile positions from the tilezones
            List<int[]> tilePositions = new List<int[]>();
            foreach (TileZone zone in tileZones)
            {
                if (zone == null)
                    continue;

                TileZone.TilePosition[] tempTilePositions = zone.GetTilePositions();

                foreach (TileZone.TilePosition tilePos in tempTilePositions)
                {
                    // Linear duplicate check by x and z, so tiles covered by overlapping zones are
                    // stored once. For example, two zones both covering (3, 4) add a single [3, 4]
                    // pair.
                    if (tilePositions.Find(delegate(int[] item)
                    {
                        return item[0] == tilePos.x && item[1] == tilePos.z;
                    }) == null)
                    {
                        tilePositions.Add(new int[] { tilePos.x, tilePos.z });
                    }
                }
            }

            

            data.Add("tiles", tilePositions);
            
            return data;
        }

        public override void Deserialize(JObject data)
        {
            base.Deserialize(data);
            // Trigger.Deserialize registers the trigger with GameLogicManager when it has a
            // uniqueID, so the manager must already exist at this point.
            trigger.Deserialize(data);

            // Tiles are always written by Serialize but only read back for OnZoneEnter triggers.
            // Other types leave tilePositions as it was.
            if(trigger.eventType == EventType.OnZoneEnter)
            {
                JArray positions = data.GetArray("tiles");
                tilePositions = new TileZone.TilePosition[positions.arrayValues.Count];
                for (int i = 0; i < tilePositions.Length; i++)
                {
                    JArray pos = positions.GetArray(i);
                    TileZone.TilePosition tilePos = new TileZone.TilePosition(pos.GetValue(0).AsInt(), pos.GetValue(1).AsInt());
                    tilePositions[i] = tilePos;
                }
            }
        }

        void OnDrawGizmos()
        {
            if(trigger.eventType == EventType.OnZoneEnter)
            {
                Gizmos.color = Color.green;
                foreach(TileZone tileZone in tileZones)
                {
                    if (tileZone == null)
                        continue;

                    Gizmos.DrawLine(transform.position, tileZone.transform.position);
                }
            }
        }
    }
}
