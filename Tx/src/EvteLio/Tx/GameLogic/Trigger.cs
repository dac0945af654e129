using System.Collections.Generic;
using EvteLio.Lua;
using EvteLio.Tx.JObjectSerialization;
using EvteLio.Tx.View;
using UnityEngine;

namespace EvteLio.Tx.GameLogic
{
    /// <summary>
    /// The base class for all triggers. The trigger wrapps a lua filter condition and lua script pair together. The filter condition is run first before any of the
    /// lua scripts, and the lua script is run only when the trigger has been run. This allows us to create triggers with different kinds of functionalities, e.g. effects,
    /// event triggers and sequences.
    /// </summary>
    [System.Serializable]
    public class Trigger
    {
        #region Serialized Fields
        /// <summary>
        /// Scene-authored fields. At runtime, enabled can be replaced by saved state.
        /// </summary>
        public string conditionScript;
        public string effectScript;
        public bool runOnlyOnce=false;
        public bool enabled = true;
        //Should this trigger execute when not in the context of the main faction (converse of this being true)
        public bool executeOnNonFaction1 = false;
        #endregion

        /// <summary>
        /// When the script has been run, runOnlyOnce HAS to be checked as true. However when it's marked runOnlyOnce, we need
        /// to respect the separate state saving for this game instance and read the hasRun flag here for whether we can run it or not,
        /// even if it's not marked runOnlyOnce.
        /// </summary>
        public bool hasRun { get; private set; }

        /// <summary>
        /// A unique ID we can use to serialize and locate the right trigger on deserialization. IMPORTANT - this has to be constant among all instances of the game!
        /// </summary>
        public string uniqueID = "";

        public Trigger()
        {
            // Triggers start enabled unless the scene data or saved state says otherwise.
            enabled = true;
        }

        #region public methods

        /// <summary>
        /// Check if the condition for the trigger execution has been met. The condition script has to return true when evaluating to be successful.
        /// </summary>
        /// <param name="locals">Local variables as a template ("key1,key2='test'"..) where the result of the trigger is returned via key1. </param>
        /// <returns>Whether after running the condition, the trigger is considered to meet the required criteria.</returns>
        public bool CheckFilterConditionIsMet(string locals)
        {
            // Blocks only a runOnlyOnce trigger that already ran. An empty condition always
            // passes.
            if (HasRun())
                return false;
            if (conditionScript == "")
                return true;
            return LuaManager.Instance.RunCondition(locals, conditionScript);
        }

        /// <summary>
        /// hasRun alone does not block, so repeatable triggers ignore it.
        /// </summary>
        private bool HasRun()
        {
            if (runOnlyOnce && hasRun)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Activate the trigger. This runs the filter condition first and then runs the actual script if the filter condition
        /// has been met.
        /// </summary>
        /// <param name="locals">Local variables as a template ("key1,key2='test'"..)</param>
        public void Activate(string locals)
        {
            // Checked first, so a disabled trigger runs neither its condition nor its effect.
            if (!enabled)
                return;
            if (HasRun())
                return;
            if (CheckFilterConditionIsMet(locals))
            {
                // The locals go on their own line ahead of the effect so the script can read them.
                LuaManager.Instance.RunScript(locals + "\n" + effectScript);
                // Set after every successful run, even on repeatable triggers, so it is saved.
                // Turning runOnlyOnce on later blocks a trigger that already ran.
                hasRun = true;
            }
        }

        /// <summary>
        /// Perform additional serialization in the derived triggers and combine the data with the base class serialization
        /// </summary>
        /// <param name="data">A JSON dictionary that can be serialized</param>
        public virtual void Serialize(Dictionary<string, object> data)
        {
            // data.Add throws on a duplicate key, so derived classes must use other key names.
            data.Add("runOnlyOnce", runOnlyOnce);
            data.Add("conditionScript", conditionScript);
            data.Add("effectScript", effectScript);
            data.Add("enabled", enabled);

            if(string.IsNullOrEmpty(uniqueID))
            {
                // The id becomes "<levelName>_<guid>". It must be saved with the scene, or saved
                // state will not find this trigger next run.
                uniqueID = LevelSetup.instance.levelName+"_" + System.Guid.NewGuid().ToString();
                Debug.LogWarning("Trigger did not have a uniqueID - one was automatically generated. Please make sure to save the scene!!");
            }
            data.Add("uniqueID", uniqueID);
        }

        /// <summary>
        /// Preform any additional deserialization in the derived triggers and load the persisted data
        /// </summary>
        /// <param name="data">A JSON dictionary holding the deserialized data.</param>
        public virtual void Deserialize(JObject data)
        {
            // Registration comes last, because it applies saved state over the scene values read
            // here.
            runOnlyOnce = data.GetValue("runOnlyOnce").As<bool>();
            conditionScript = data.GetValue("conditionScript").AsString();
            effectScript = data.GetValue("effectScript").AsString();
            enabled = data.GetValue("enabled").As<bool>();
            uniqueID = data.ReadValue<string>("uniqueID", "");
            if (uniqueID == "")
            {
                Debug.LogWarning("Trigger had no uniqueID. Please reexport the scene from the editor!");
            }
            else
            {

                GameLogicManager.Instance.RegisterTrigger(this);
            }
        }

        #endregion

        /// <summary>
        /// Only runtime state is saved. The keys match what GameLogicManager.LoadData reads.
        /// </summary>
        public virtual void Save(Dictionary<string, object> data)
        {
            data.Add("enabled", enabled);
            data.Add("hasRun", hasRun);
        }

        public virtual void Load(Dictionary<string, object> data)
        {
            // Throws if a key is missing or not a bool. LoadData always fills both keys.
            enabled = (bool)data["enabled"];
            hasRun = (bool)data["hasRun"];
            
        }

        public void ResetHasRun()
        {
            // Lets a runOnlyOnce trigger fire again.
            hasRun = false;
        }
    }
}
