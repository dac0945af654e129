/*
 * Maps asset ids to where each asset lives: an AssetBundle, the Resources folder or a loose image
 * file. Each asset is loaded lazily on first request. InitForGame builds the id table on first
 * use. It registers a bundle for every JSON file under Original/Assets, then the FileResources and
 * Resources lists, resolving each bundle and list through FileManager. Ids registered later
 * overwrite the location of earlier ones. Opened bundles are cached by name and survive
 * UnloadAllAssets.
 */
using System;
using System.Collections.Generic;
using System.IO;

using JObject = EvteLio.Tx.JObjectSerialization.JObject;
using JArray = EvteLio.Tx.JObjectSerialization.JArray;
using JValue = EvteLio.Tx.JObjectSerialization.JValue;

using UnityEngine;

namespace EvteLio.Tx.View
{
    public class AssetManager
    {
        private static AssetManager _instance;
        /// <summary>
        /// Null means not yet initialised; GetAsset and LoadAssetBundle call InitForGame whenever
        /// they find it null.
        /// </summary>
        private Dictionary<string, AssetData> assets = null;
        private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        private class AssetData
        {
            public AssetBundle assetBundle;

            /// <summary>
            /// When assetbundles contain multiple objects - for example a model with several texture variations
            /// It might be wise to specify which one we will be using instead of relying on the name for reference
            /// </summary>
            public string path
            {
                // An entry listed with only an id uses the id itself as the load path.
                get { return _path == "" ? id : _path; }
                set { _path = value; }
            }

            public AssetTypes AssetType
            {
                // A bundle takes precedence over a file path, and an entry with neither loads from
                // Resources.
                get
                {
                    if (assetBundle != null)
                        return AssetTypes.AssetBundle;
                    if (!string.IsNullOrEmpty(filePath))
                        return AssetTypes.File;
                    return AssetTypes.ResourceFolder;
                }
            }

            public UnityEngine.Object asset;
            public string id = "";
            public string _path = "";
            public string filePath = "";

            public enum AssetTypes
            {
                ResourceFolder = 0,
                AssetBundle = 1,
                File = 2
            }

            public T GetAsset<T>() where T : UnityEngine.Object
            {
                // The loaded object is cached, so later calls return it without reloading and cast
                // it to whatever T they request.
                if (asset == null)
                {
                    if(AssetType == AssetTypes.AssetBundle)
                    {
                        asset = assetBundle.Load(path, typeof(T));
                    }else if(AssetType == AssetTypes.ResourceFolder)
                    {
                        asset = UnityEngine.Resources.Load(path);
                    }else
                    {
                        //we don't support loading Unity types from file yet

                        //load as texture
                        byte[] data = File.ReadAllBytes(FileManager.GetModFile(filePath));
                        // Anything registered through FileResources is decoded as an image. T must
                        // therefore be Texture2D or a type it derives from, or the cast below
                        // throws.
                        Texture2D texture = new Texture2D(2,2);
                        texture.LoadImage(data);

                        asset = texture;
                    }
                }
                return (T)asset;
            }

            /// <summary>
            /// Drops only the cached reference; the next GetAsset call loads the asset again.
            /// </summary>
            public void Unload()
            {
                if (asset == null)
                    return;
                asset = null;
            }

            public override string ToString()
            {
                return id + ", " + _path + ", "+assetBundle+", loaded="+(asset!=null).ToString();
            }
        }

        private AssetManager()
        {
            
        }

        private void InitForGame()
        {
            // Assigned before the loop because LoadAssetBundle calls InitForGame whenever assets
            // is null. Leaving it null would recurse.
            assets = new Dictionary<string, AssetData>();
            string[] files = Directory.GetFiles(Application.streamingAssetsPath + "/Original/Assets", "*.json");

            //go through all jsons to get their names
            foreach (string file in files)
            {
                // For example, ".../Original/Assets/Trees.json" gives "Trees" after cutting the
                // directory and the 5-character ".json" suffix. That name then loads
                // "/Assets/Trees.unity3d" and "/Assets/Trees.json".
                string bundleName = file.Substring(file.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                bundleName = bundleName.Substring(0, bundleName.Length - 5);

                if (bundleName == "Resources")
                    continue;
                if (bundleName == "FileResources")
                    continue;

                LoadAssetBundle("/Assets/", bundleName);
            }

            // Loaded after all bundles, so these entries override any bundle entry with the same
            // id, and Resources, loaded last, overrides everything.
            LoadAssetsData("/Assets/", "FileResources", null);
            LoadAssetsData("/Assets/", "Resources", null);
        }

        private void LoadAssetsData(string path, string bundleName, AssetBundle assetBundle)
        {

            JArray jData;
            using (StreamReader sr = File.OpenText(FileManager.GetModFile(path+bundleName+".json")))
            {
                Newtonsoft.Json.JsonReader reader = new Newtonsoft.Json.JsonTextReader(sr);
                reader.Read();

                jData = JObject.DeserializeArray(reader);
            }

            foreach (JObject jObj in jData.arrayValues)
            {
                //we have an array like this
                //[ "id", "path"]
                JArray arr = (JArray)jObj;

                var data = arr.AsStringArray();

                AssetData ad;
                if (assets.ContainsKey(data[0]))
                {
                    ad = assets[data[0]];
                }
                else
                {
                    ad = new AssetData();
                    ad.id = data[0];

                    assets.Add(ad.id, ad);
                }

                // Each entry is ["id"] or ["id", "path"]. An empty stored path makes the path
                // property fall back to the id.
                if (data.Length == 1)
                    ad.path = "";
                else
                    ad.path = data[1];

                if(bundleName == "FileResources")
                {
                    // For example, "/Assets/" + "icons/a.png". filePath is only set for
                    // FileResources entries; any later file clears it.
                    ad.filePath = path + ad.path;
                }
                else
                    ad.filePath = "";
                // Null for FileResources and Resources entries, which sends them to the file or
                // Resources branch of AssetType.
                ad.assetBundle = assetBundle;
            }
        }

        public static AssetManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AssetManager();
                return _instance;
            }
        }

        public void LoadAssetBundle(string path, string bundleName)
        {
            if (assets == null)
                InitForGame();

            AssetBundle assetBundle;
            // Reuses an already opened bundle, so calling this again for the same name only
            // re-reads its JSON list.
            if (bundles.ContainsKey(bundleName))
            {
                assetBundle = bundles[bundleName];
            }
            else
            {
                assetBundle = AssetBundle.CreateFromFile(FileManager.GetModFile(path + bundleName + ".unity3d"));
                bundles.Add(bundleName, assetBundle);
            }

            assetBundle.name = bundleName;

            LoadAssetsData(path, bundleName, assetBundle);
        }

        public T GetAsset<T>(string id) where T:UnityEngine.Object
        {
            if (assets == null)
                InitForGame();
            if (assets.ContainsKey(id))
            {
                return assets[id].GetAsset<T>();
            }

            UnityEngine.Debug.LogError("No asset with the id of "+id);
            return null;
        }

        public void UnloadAllAssets()
        {
            if (assets == null)
                return;
            foreach (var kvp in assets)
            {
                kvp.Value.Unload();
            }
            // The next GetAsset or LoadAssetBundle rebuilds the table through InitForGame, reusing
            // the bundles kept in the bundles dictionary.
            assets = null;
        }

        public override string ToString()
        {
            string assetStr = "";
            foreach (var kvp in assets)
            {
                assetStr += kvp.Value.ToString()+"\n";
            }
            return assetStr;
        }
    }
}
