/*
 * Checks the JObject tree reader and the event triggers that run Lua through GameLogicManager.
 * Parse turns JSON text into a JObject. Trigger builds an EventTrigger by serializing a dictionary
 * and deserializing it, which registers it with the manager constructed beforehand for
 * OnZoneEnter, unless it has no uniqueID. Lua globals persist in LuaManager.Instance between
 * calls, so tests set them with RunScript and read them back with RunCondition.
 */
using System.Collections.Generic;
using System.IO;
using EvteLio.Lua;
using EvteLio.Tx.GameLogic;
using EvteLio.Tx.JObjectSerialization;
using EvteLio.Tx.View;
using Newtonsoft.Json;
using UnityEngine;
using EventType = EvteLio.Tx.GameLogic.EventType;
using Xunit;

namespace Tx.Tests
{
    public class JsonAndTriggerTests : TestBase
    {
        static JObject Parse(string json)
        {
            JsonReader reader = new JsonTextReader(new StringReader(json));
            reader.Read();
            return JObject.Deserialize(reader);
        }

        /// <summary>
        /// Every trigger built here is enabled and fires on OnZoneEnter; once sets runOnlyOnce.
        /// </summary>
        static EventTrigger Trigger(string id, string condition, string effect, bool once)
        {
            var data = new Dictionary<string, object> {
                { "runOnlyOnce", once }, { "conditionScript", condition }, { "effectScript", effect }, { "enabled", true },
                { "uniqueID", id }, { "eventType", EventType.OnZoneEnter } };
            EventTrigger trigger = new EventTrigger();
            trigger.Deserialize(Parse(JsonConvert.SerializeObject(data)));
            return trigger;
        }

        [Fact]
        public void JsonTreeReadsValuesArraysAndEnums()
        {
            JObject o = Parse("{\"i\": 3, \"f\": 1.5, \"s\": \"x\", \"b\": true, \"e\": \"Night\", \"n\": 1, \"v\": [1.0, 2.0, 3.0], \"c\": [0.5, 0.25, 1.0, 1.0], \"r\": [0.0, 90.0, 0.0], \"o\": {\"k\": [\"a\", \"b\"]}}");
            Assert.Equal(3, o.GetValue("i").AsInt());
            Assert.Equal(1.5f, o.GetValue("f").AsFloat());
            Assert.Equal("x", o.GetValue("s").AsString());
            Assert.True(o.GetValue("b").As<bool>());
            Assert.Equal(DayCycle.Night, o.GetValue("e").As<DayCycle>());
            // An enum reads either from its name string or from an integer, here 1.
            Assert.Equal(DayCycle.Night, o.GetValue("n").As<DayCycle>());
            // Three numbers read as a Vector3, four as an RGBA Color, and a rotation array as
            // euler angles (y 90).
            Assert.Equal(new Vector3(1, 2, 3), o.GetArray("v").AsVector3());
            Assert.Equal(new Color(0.5f, 0.25f, 1, 1), o.GetArray("c").AsColor());
            Assert.Equal(90f, o.GetArray("r").AsQuaternion().eulerAngles.y, 3);
            Assert.Equal(new[] { "a", "b" }, o.GetObject("o").GetArray("k").AsStringArray());
            // Defaults: a missing key and a key naming an array both give the default.
            Assert.Equal(7, o.ReadValue("missing", 7));
            Assert.Equal(7, o.ReadValue("v", 7));
            // An integer literal is a long, so AsFloat cannot read it.
            Assert.Throws<System.InvalidCastException>(() => o.GetValue("i").AsFloat());
            // AsObject converts the tree into plain dictionaries and lists, with integer literals
            // kept as long.
            var plain = (Dictionary<string, object>)o.AsObject();
            Assert.Equal(3L, plain["i"]);
            Assert.Equal(3, ((List<object>)plain["v"]).Count);
            Assert.Equal("a", ((List<object>)((Dictionary<string, object>)plain["o"])["k"])[0]);
        }

        [Fact]
        public void TriggersRunLuaThroughTheManagerAndKeepStatePerId()
        {
            GameLogicManager manager = new GameLogicManager();
            // The once trigger's condition stays true up to five hits, so any stop after one run
            // comes from runOnlyOnce.
            Trigger("t_once", "return (hits or 0) < 5", "hits = (hits or 0) + 1", true);
            Trigger("t_repeat", "return gate == true", "passes = (passes or 0) + 1", false);
            LuaManager.Instance.RunScript("hits = 0; passes = 0; gate = false");

            manager.ExecuteTriggers(EventType.OnZoneEnter);
            manager.ExecuteTriggers(EventType.OnZoneEnter);
            // An OnGameLoad pass must not run triggers registered for OnZoneEnter.
            manager.ExecuteTriggers(EventType.OnGameLoad);
            // The runOnlyOnce trigger ran once; the other's condition failed both times.
            Assert.True(LuaManager.Instance.RunCondition("", "return hits == 1 and passes == 0"));

            LuaManager.Instance.RunScript("gate = true");
            manager.ExecuteTriggers(EventType.OnZoneEnter);
            // The first argument runs ahead of the condition in the same scope, so the local x is
            // visible to it.
            Assert.True(LuaManager.Instance.RunCondition("local x = 2", "return passes == 1 and x == 2"));

            // State is saved per uniqueID and applied when a trigger registers after LoadData.
            manager.SaveData();
            GameLogicManager next = new GameLogicManager();
            next.LoadData();
            LuaManager.Instance.RunScript("hits = 0");
            // The re-registered once trigger picks up its saved already-ran state, so its effect
            // is skipped and hits stays 0.
            Trigger("t_once", "return true", "hits = hits + 1", true);
            next.ExecuteTriggers(EventType.OnZoneEnter);
            Assert.True(LuaManager.Instance.RunCondition("", "return hits == 0"));
        }

        [Fact]
        public void DestroyedTriggerViewNoLongerRunsItsTrigger()
        {
            GameLogicManager manager = new GameLogicManager();
            TriggerView saved = GameObject.Find("ZoneTrigger").GetComponent<TriggerView>();
            TriggerView view = new GameObject("Loaded").AddComponent<TriggerView>();
            view.Deserialize(Parse(JsonConvert.SerializeObject(saved.Serialize())));
            // One frame lets the loaded view start; its effect script is the one that counts
            // zoneEntered.
            UnityStandIn.Host.Play(1);
            LuaManager.Instance.RunScript("zoneEntered = 0");
            manager.ExecuteTriggers(EventType.OnZoneEnter);
            Object.Destroy(view.gameObject);
            UnityStandIn.Host.Play(1);
            // After destruction and a frame, this second pass must not run the trigger again.
            manager.ExecuteTriggers(EventType.OnZoneEnter);
            Assert.True(LuaManager.Instance.RunCondition("", "return zoneEntered == 1"));
        }

        [Fact]
        public void TriggerWithoutIdIsNotRegisteredAndDisabledOneDoesNotRun()
        {
            GameLogicManager manager = new GameLogicManager();
            LuaManager.Instance.RunScript("ran = 0");
            // A trigger with no id only logs a warning and is never registered, so its effect
            // never adds 1.
            Trigger("", "", "ran = ran + 1", false);
            Assert.Contains("Warning: Trigger had no uniqueID. Please reexport the scene from the editor!", Debug.messages);
            EventTrigger off = Trigger("t_off", "", "ran = ran + 10", false);
            off.enabled = false;
            manager.ExecuteTriggers(EventType.OnZoneEnter);
            Assert.True(LuaManager.Instance.RunCondition("", "return ran == 0"));
            // Re-enabling the same trigger object takes effect on the next pass without
            // registering it again.
            off.enabled = true;
            manager.ExecuteTriggers(EventType.OnZoneEnter);
            Assert.True(LuaManager.Instance.RunCondition("", "return ran == 10"));
        }
    }
}
