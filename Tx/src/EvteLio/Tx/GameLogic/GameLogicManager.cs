/*
 * Keeps every registered trigger by unique ID and groups event triggers by event type so
 * ExecuteTriggers can fire them. It persists each trigger's enabled and hasRun state to
 * GameLogic.json in the persistent data folder. The constructor installs the single instance.
 * LoadData should run before triggers register, because RegisterTrigger applies saved state only
 * at registration time. SaveData merges current trigger state into the loaded data and writes all
 * of it back.
 */
using UnityEngine;
using System.Collections.Generic;

using JObject = EvteLio.Tx.JObjectSerialization.JObject;

using System.IO;
using Newtonsoft.Json;

namespace EvteLio.Tx.GameLogic
{
public class GameLogicManager
{
    /// <summary>
    /// Event triggers are separated by event types to optimize the number of times we need to cycle through all triggers
    /// to find the right triggers for different events. This means that the below list holds all the triggers for their given
    /// event type in no particular order.
    /// </summary>
    private Dictionary<EventType, List<EventTrigger>> eventTriggers;

    /// <summary>
    /// All registered triggers, keyed by their unique ID. Their state is persisted when saving.
    /// </summary>
    private Dictionary<string, Trigger> triggers;

    private static GameLogicManager _instance;

    /// <summary>
    /// This should be instanced immediately when launching TXA
    /// </summary>
	public GameLogicManager ()
    {
        _instance = this;
        ClearAllTriggers();
    }

    public static GameLogicManager Instance
    {
        get
        {
            // Returns null, after logging, when no GameLogicManager has been constructed; the
            // constructor is the only place the instance is set.
            if (_instance == null)
                Debug.LogError("Yopu need to initialize GameLogicManager before calling it");
            return _instance;
        }
    }


    public void RegisterTrigger(Trigger trigger)
    {
        if(trigger is EventTrigger)
        {
            EventTrigger eTrigger = (EventTrigger)trigger;
            eventTriggers[eTrigger.eventType].Add(eTrigger);
        }

        // Dictionary.Add throws if another trigger already uses this uniqueID, and by then the
        // trigger has already been added to its event list.
        triggers.Add(trigger.uniqueID, trigger);

        // Saved state from LoadData is applied only here, so a trigger registered before LoadData
        // keeps its defaults.
        if (persistedData.ContainsKey(trigger.uniqueID))
        {
            trigger.Load(persistedData[trigger.uniqueID]);
        }
    }

    public void UnregisterTrigger(Trigger trigger)
    {
        if (trigger is EventTrigger)
        {
            EventTrigger eTrigger = (EventTrigger)trigger;
            eventTriggers[eTrigger.eventType].Remove(eTrigger);
        }
    }

    public void ClearAllTriggers()
    {
        EventType[] eventTypes = (EventType[])System.Enum.GetValues(typeof(EventType));
        eventTriggers = new Dictionary<EventType, List<EventTrigger>>(eventTypes.Length);

        triggers = new Dictionary<string, Trigger>();

        // Every EventType gets an empty list up front, so the indexers in RegisterTrigger,
        // UnregisterTrigger and ExecuteTriggers never hit a missing key.
        foreach (EventType type in eventTypes)
        {
            eventTriggers.Add(type, new List<EventTrigger>());
        }
    }

    public void ExecuteTriggers(EventType eventType)
    {
        List<EventTrigger> triggerList = eventTriggers[eventType];
        foreach (EventTrigger trigger in triggerList)
        {
            // Activate itself skips disabled or already-run triggers and checks the condition
            // script. No locals are passed for events.
            trigger.Activate("");
        }
    }


    /// <summary>
    /// Initialised here so RegisterTrigger can query it even if LoadData never ran.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> persistedData = new Dictionary<string, Dictionary<string, object>>();

    public void LoadData()
    {
        string path = FileManager.GetPlatformPath(Application.persistentDataPath + "/GameLogic.json");

        persistedData = new Dictionary<string, Dictionary<string, object>>();

        if (!File.Exists(path))
        {
            Debug.Log("Trying to load GameLogicManager, but none was found");
            return;
        }

        JObject json;
        using (StreamReader sr = File.OpenText(path))
        {
            JsonReader reader = new JsonTextReader(sr);
            reader.Read();

            json = JObject.Deserialize(reader);
        }

        foreach (var kvp in json.values)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // Missing fields default to enabled and not yet run, matching a freshly constructed
            // Trigger.
            data.Add("enabled", kvp.Value.ReadValue<bool>("enabled", true));
            data.Add("hasRun", kvp.Value.ReadValue<bool>("hasRun", false));

            persistedData.Add(kvp.Key, data);
        }
    }

    public void SaveData()
    {
        foreach (var kvp in triggers)
        {
            Trigger trigger = kvp.Value;

            // A trigger without an ID cannot be matched on the next load, so it is not saved.
            if (trigger.uniqueID == "")
            {
                continue;
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            trigger.Save(data);

            // Entries for IDs not registered this session stay in persistedData and are written
            // out again unchanged.
            if (persistedData.ContainsKey(trigger.uniqueID))
            {
                persistedData[trigger.uniqueID] = data;
            }
            else
            {
                persistedData.Add(trigger.uniqueID, data);
            }
        }
        File.WriteAllText(Application.persistentDataPath + "/GameLogic.json", JsonConvert.SerializeObject(persistedData, Formatting.Indented));
    }



}
}
