/*
 * Builds a tree of nodes from a Json.NET JsonReader token stream and offers typed reads from it.
 * JObject holds keyed children, JArray an ordered list and JValue a raw token value. Deserialize
 * picks the node kind from the reader's current token and recurses, so each call leaves the reader
 * on the last token of what it read. Accessors cast nodes to the expected kind and unbox leaf
 * values, and AsObject turns a tree back into plain lists and dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;


using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvteLio.Tx.JObjectSerialization{
    /// <summary>
    /// Ordered node list. The As* helpers cast each element to JValue and unbox it, so they throw
    /// InvalidCastException on nested arrays or objects.
    /// </summary>
    public class JArray : JObject{
        public List<JObject> arrayValues = new List<JObject>();
        /// <summary>
        /// Every element, the last one included, is followed by a comma and a newline.
        /// </summary>
        public override string ToString(){
            string textOutput = "\n[";
            foreach(JObject value in arrayValues){
                textOutput += value.ToString() + ",\n";
            }
            return textOutput + "]";
        }

        public JArray GetArray(int index){
            return (JArray)arrayValues[index];
        }
        public JObject GetDictionary(int index){
            return arrayValues[index];
        }
        public JValue GetValue(int index){
            return (JValue)arrayValues[index];
        }
        public T[] AsArray<T>() where T : JObject{
            T[] returnArray = new T[arrayValues.Count];
            for(int i = 0; i < returnArray.Length; i++){
                returnArray[i] = (T)arrayValues[i];
            }
            return returnArray;
        }
        public float[] AsFloatArray(){
            float[] returnArray = new float[arrayValues.Count];
            for(int i = 0; i < returnArray.Length; i++){
                returnArray[i] = ((JValue)arrayValues[i]).AsFloat();
            }
            return returnArray;
        }
        public int[] AsIntArray(){
            int[] returnArray = new int[arrayValues.Count];
            for(int i = 0; i < returnArray.Length; i++){
                returnArray[i] = ((JValue)arrayValues[i]).AsInt();
            }
            return returnArray;
        }
        public string[] AsStringArray(){
            string[] returnArray = new string[arrayValues.Count];
            for(int i = 0; i < returnArray.Length; i++){
                returnArray[i] = ((JValue)arrayValues[i]).AsString();
            }
            return returnArray;
        }

        /// <summary>
        /// Needs at least four elements, read as red, green, blue and alpha in that order.
        /// </summary>
        public Color AsColor(){
            Color returnValue = new Color(
                ((JValue)arrayValues[0]).AsFloat(),
                ((JValue)arrayValues[1]).AsFloat(),
                ((JValue)arrayValues[2]).AsFloat(),
                ((JValue)arrayValues[3]).AsFloat()
            );
            return returnValue;
        }
        public Vector3 AsVector3(){
            return new Vector3(
                ((JValue)arrayValues[0]).AsFloat(),
                ((JValue)arrayValues[1]).AsFloat(),
                ((JValue)arrayValues[2]).AsFloat()
            );
        }
        public Vector3 AsVector2(){
            return new Vector2(
                ((JValue)arrayValues[0]).AsFloat(),
                ((JValue)arrayValues[1]).AsFloat()
            );
        }
        /// <summary>
        /// The three numbers are Euler angles in degrees, e.g. [0, 90, 0] turns 90 degrees about
        /// the vertical axis.
        /// </summary>
        public Quaternion AsQuaternion(){
            Vector3 value = AsVector3();
            return Quaternion.Euler(
                value
            );
        }
    }
    public class JDictionary_old{
        public Dictionary<string, JObject> values = new Dictionary<string, JObject>();
        public override string ToString(){
            string textOutput = "\n{";
            foreach(KeyValuePair<string, JObject> pair in values){
                textOutput += pair.Key + " : " + pair.Value.ToString() + ",\n";
            }
            return textOutput + "}";
        }
    }
    /// <summary>
    /// Base node; used directly, it is a JSON object whose properties sit in values.
    /// </summary>
    public class JObject{
        public Dictionary<string, JObject> values = new Dictionary<string, JObject>();

        /// <summary>
        /// The reader must already be on the first token of the value, as after a Read. Containers
        /// then consume tokens up to their matching end token.
        /// </summary>
        public static JObject Deserialize(Newtonsoft.Json.JsonReader reader){
            JObject newObject = new JObject();

            if (reader.TokenType == JsonToken.StartObject){
                newObject = DeserializeObject(reader);
            }else if (reader.TokenType == JsonToken.StartArray){
                newObject = DeserializeArray(reader);
            }else{
                newObject = DeserializeValue(reader);
            }

            return newObject;
        }
        public static JObject DeserializeObject(Newtonsoft.Json.JsonReader reader){
            JObject newObject = new JObject();

            // Each pass starts on a PropertyName token, whose Value is the key. The inner Read
            // moves onto the value, and the loop's next Read moves past it.
            while (reader.Read()){
                if (reader.TokenType == JsonToken.EndObject){
                    break;
                }
                string key = reader.Value as string;
                reader.Read();
                // A repeated key makes Dictionary.Add throw ArgumentException.
                newObject.values.Add(key, Deserialize(reader));
            }
            return newObject;
        }
        public static JArray DeserializeArray(Newtonsoft.Json.JsonReader reader){
            JArray newObject = new JArray();

            while (reader.Read()){
                if (reader.TokenType == JsonToken.EndArray){
                    break;
                }
                newObject.arrayValues.Add(Deserialize(reader));
            }
            return newObject;
        }
        /// <summary>
        /// Json.NET gives integer tokens as long and fractional ones as double, which is why AsInt
        /// and AsFloat unbox through those types.
        /// </summary>
        public static JValue DeserializeValue(Newtonsoft.Json.JsonReader reader){
            JValue newObject = new JValue();
            newObject.value = reader.Value;
            return newObject;
        }

        public JArray GetArray(string key){
            return (JArray)values[key];
        }
        public JObject GetObject(string key){
            return values[key];
        }
        public JValue GetValue(string key){
            return (JValue)values[key];
        }

        /// <summary>
        /// Returns defaultValue when the key is absent or names an array or object. Conversion
        /// failures inside As still throw.
        /// </summary>
        public T ReadValue<T>(string key, T defaultValue) {
            JObject dict;
            if(!values.TryGetValue(key, out dict))
                return defaultValue;
            JValue jVal = dict as JValue;
            if(jVal == null)
                return defaultValue;
            return jVal.As<T>();
        }

        /// <summary>
        /// Leaves return their raw value, arrays become List&lt;object&gt; and everything else
        /// becomes Dictionary&lt;string, object&gt;, recursing into children.
        /// </summary>
        public object AsObject(){
            if (this is JValue) {
                var thisval = (JValue)this;
                return thisval.value;
            } else if (this is JArray) {
                var thisval = (JArray)this;
                List<object> outputArray = new List<object>();
                foreach(var child in thisval.arrayValues) {
                    outputArray.Add(child.AsObject());
                }
                return outputArray;
            } else {
                Dictionary<string, object> outputDict = new Dictionary<string, object>();
                foreach(var child in values) {
                    outputDict.Add(child.Key, child.Value.AsObject());
                }
                return outputDict;
            }
        }
    }
    public class JValue : JObject{
        public JValue(){}
        public JValue(object value){
            this.value = value;
        }
        public object value;
        public int AsInt(){
            // Unboxing needs an exact long, so a fractional token throws InvalidCastException and
            // a null one NullReferenceException.
            return (int)(long)value;
        }
        public string AsString(){
            return (string)value;
        }
        /// <summary>
        /// Likewise needs a double: a whole-number literal such as 1 is stored as a long and throws
        /// here, so the JSON must hold 1.0.
        /// </summary>
        public float AsFloat(){
            return (float)(double)value;
        }
        public override string ToString(){
            return value + "\n";
        }

        /// <summary>
        /// Enum names or numbers parse first, e.g. "Enemy" or "2" for an enum T. For other types
        /// Enum.Parse throws and the catch falls back to Convert.ChangeType, so a long 3 read as
        /// int gives 3. A failing ChangeType throws out of the method.
        /// </summary>
        public T As<T>(){
            T value = default(T);
            try{
                // try to parse as enum type
                value = (T)System.Enum.Parse(typeof(T), this.value.ToString());
            }catch{
                value = (T)System.Convert.ChangeType(this.value, typeof(T));
            }
            return value;
        }
    }
}
