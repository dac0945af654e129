/*
 * Asset view that adds faction, unit ID, NPC name and click trigger data to the AssetView
 * dictionary and reads them back from a JObject, renaming its GameObject on load.
 */
using System;
using System.Collections.Generic;
using EvteLio.Tx.Entities;
using EvteLio.Tx.Entities.Units;
using EvteLio.Tx.GameLogic;
using EvteLio.Tx.JObjectSerialization;
using UnityEngine;

namespace EvteLio.Tx.View{
	public class SpawnAsset : AssetView{
		public UnitFaction faction;
		public bool randomDirection = false;
		public string unitID;
		public string npcName = "";

		public Trigger[] onClickTriggers;

        /// <summary>
        /// randomDirection is not written, and onClickTriggers must be non-null here.
        /// </summary>
        public override Dictionary<string, object> Serialize()
        {
			Dictionary<string, object> data = base.Serialize();
			data.Add("faction", faction);
			data.Add("unitID", unitID);
			data.Add("npcName", npcName);
			
			List<object> triggerData = new List<object>();
			foreach(Trigger trigger in onClickTriggers){
				var singleTriggerData = new Dictionary<string, object>();
				trigger.Serialize(singleTriggerData);
				triggerData.Add(singleTriggerData);
			}
			data.Add("onClickTriggers", triggerData);
			return data;
		}

		public override void Deserialize (JObject data){
			base.Deserialize (data);
			// faction is required, and a missing faction throws KeyNotFoundException. unitID and
			// npcName are optional and keep their current values when absent.
			faction = data.GetValue("faction").As<UnitFaction>();
			if(data.values.ContainsKey("unitID")){
				unitID = data.GetValue("unitID").AsString();
			}
			if(data.values.ContainsKey("npcName")){
				npcName = data.GetValue("npcName").AsString();
			}
			
			// Random.Range with int bounds excludes the max, so the suffix is 100..998, e.g.
			// "Enemy_Guard_457".
			gameObject.name = faction + "_" + npcName + "_" + UnityEngine.Random.Range(100, 999);

			// Always leaves onClickTriggers non-null, and empty when the key is missing.
			if(data.values.ContainsKey("onClickTriggers")){
				JArray triggerData = data.GetArray("onClickTriggers");
				onClickTriggers = new Trigger[triggerData.arrayValues.Count];
				for(int i = 0; i < onClickTriggers.Length; i++){
					onClickTriggers[i] = new Trigger();
					onClickTriggers[i].Deserialize(triggerData.GetDictionary(i));
				}
			}else{
				onClickTriggers = new Trigger[]{};
			}
		}
	}
}
