/*
 * Saves and restores a Light found among this object's children together with the base asset view
 * data, covering color, intensity, range, spot angle and light type.
 */
using System.Collections.Generic;
using EvteLio.Tx.Helpers;
using EvteLio.Tx.JObjectSerialization;
using UnityEngine;

namespace EvteLio.Tx.View
{
    public class LightAsset : AssetView
    {
        Light _lightReference;

        /// <summary>
        /// Finds the first Light in this object or its children on first use and caches it. The
        /// search repeats while the cache compares equal to null, which also covers a destroyed
        /// Light.
        /// </summary>
        public Light LightReference
        {
            get
            {
                if (_lightReference == null)
                {
                    _lightReference = GetComponentInChildren<Light>();
                }

                return _lightReference;
            }
        }

        public override Dictionary<string, object> Serialize()
        {
            var data = base.Serialize();

            // The color is stored as an array through the helper and read back with AsColor in
            // Deserialize.
            data.Add("color", SerializationHelper.ColorToArray(LightReference.color));
            data.Add("lightIntensity", LightReference.intensity);
            data.Add("range", LightReference.range);
            data.Add("spotAngle", LightReference.spotAngle);
            data.Add("lightType", LightReference.type);
            return data;
        }

        public override void Deserialize(JObject data)
        {
            base.Deserialize(data);

            // Color and intensity are read directly. The later fields pass the light's current
            // value to ReadValue as a default.
            LightReference.color = data.GetArray("color").AsColor();
            LightReference.intensity = data.GetValue("lightIntensity").AsFloat();

            LightReference.range = data.ReadValue("range", LightReference.range);
            LightReference.spotAngle = data.ReadValue("spotAngle", LightReference.spotAngle);
            LightReference.type = data.ReadValue("lightType",LightReference.type);
        }
    }
}
