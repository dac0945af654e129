/*
 * Extends the asset view's save data with the AnimalAI component on the same object. Serialize
 * appends the AI's state to the base dictionary, and Deserialize restores the base fields before
 * the AI.
 */
using System.Collections.Generic;
using EvteLio.Tx.JObjectSerialization;

namespace EvteLio.Tx.View
{
    public class AnimalAsset : AssetView
    {
        public override Dictionary<string, object> Serialize()
        {
            var data = base.Serialize();

            GetComponent<AnimalAI>().Serialize(data);
            return data;
        }

        public override void Deserialize(JObject data)
        {
            base.Deserialize(data);
            GetComponent<AnimalAI>().Deserialize(data);
        }
    }
}
