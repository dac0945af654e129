/*
 * Resolves relative game paths against an ordered list of mod folders under StreamingAssets/Mods,
 * falling back to StreamingAssets/Original, and keeps that list in Core/ModData.json. A lazily
 * created private singleton loads the list on first use and drops entries whose folder no longer
 * exists. The public static methods forward to that singleton. Each list entry is an object with a
 * "path" and an "active" flag. List order is lookup priority, so the first active mod holding a
 * path shadows later mods and the original files.
 */
using EvteLio.Lua;

using Newtonsoft.Json;

using System;
using System.IO;
using EvteLio.Tx.JObjectSerialization;
using UnityEngine;

namespace EvteLio.Tx
{
    public class FileManager
    {
        private static FileManager _instance;
        /// <summary>
        /// Ordered mod entries read from ModData.json. Index 0 is checked first by every lookup,
        /// and entries added by GetPathData go to the end.
        /// </summary>
        private JArray priorityPaths;

        private FileManager()
        {
            // Set first because SaveModData below reaches this object through the static instance
            // property. Without it, that property would see null and start constructing a second
            // FileManager from inside this constructor.
            _instance = this;

            // Only the Windows player switches to backslash. Every other platform, including the
            // editor on Windows, keeps the '/' defaults set on the static fields.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                pathSeperator = '\\';
                invalidPathSeperator = '/';
            }

            using (StreamReader sr = File.OpenText(Application.streamingAssetsPath + "/Core/ModData.json"))
            {
                JsonReader reader = new JsonTextReader(sr);
                reader.Read();

                priorityPaths = JObject.DeserializeArray(reader);
            }

            bool save = false;
            // Walks backwards so RemoveAt does not shift the entries still to be checked. The
            // active flag is not consulted here, so inactive entries with a missing folder are
            // dropped too.
            for(int i=priorityPaths.arrayValues.Count-1;i>-1;i--)
            {
                if(!DirExists(Application.streamingAssetsPath + "/Mods/"+priorityPaths.arrayValues[i].ReadValue<string>("path", "")))
                {
                    Debug.Log("Removed " + priorityPaths.arrayValues[i].ReadValue<string>("path", ""));
                    priorityPaths.arrayValues.RemoveAt(i);
                    save = true;
                }
            }

            if(save)
            {
                SaveModData();
            }
        }

        public static char pathSeperator = '/';

        public static char invalidPathSeperator = '\\';

        private static FileManager instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FileManager();
                return _instance;
            }
        }

        /// <summary>
        /// True if the relative path names either a directory or a file in any active mod or in the
        /// original folder. Unlike getModFile, it logs nothing on a miss.
        /// </summary>
        private bool modPathExists(string relativePath)
        {
            // Example: "Assets\a.json" becomes "/Assets/a.json". For an active mod with path "M",
            // the candidate is then streamingAssetsPath + "/Mods/M/Assets/a.json", converted to
            // the platform separator.
            relativePath = relativePath.Replace('\\', '/');
            if (!relativePath.StartsWith("/"))
                relativePath = "/" + relativePath;
            string absolutePath;

            foreach (JObject pathData in priorityPaths.arrayValues)
            {
                if (!pathData.GetValue("active").As<bool>())
                    continue;
                absolutePath = Application.streamingAssetsPath + "/Mods/" + pathData.ReadValue<string>("path", "") + relativePath;
                absolutePath = absolutePath.Replace(invalidPathSeperator, pathSeperator);
                if (DirExists(absolutePath) || FileExists(absolutePath))
                    return true;
            }

            absolutePath = Application.streamingAssetsPath + "/Original" + relativePath;
            absolutePath = absolutePath.Replace(invalidPathSeperator, pathSeperator);
            if (DirExists(absolutePath) || FileExists(absolutePath))
                return true;


            return false;
        }

        /// <summary>
        /// Same search as modPathExists, but it matches files only and returns the first absolute
        /// path found. On a miss it logs an error and returns an empty string.
        /// </summary>
        private string getModFile(string relativePath)
        {
            relativePath = relativePath.Replace('\\', '/');
            if (!relativePath.StartsWith("/"))
                relativePath = "/" + relativePath;
            string absolutePath;

            foreach (JObject pathData in priorityPaths.arrayValues)
            {
                if (!pathData.GetValue("active").As<bool>())
                    continue;
                absolutePath = Application.streamingAssetsPath + "/Mods/" + pathData.ReadValue<string>("path", "") + relativePath;
                absolutePath = absolutePath.Replace(invalidPathSeperator, pathSeperator);
                if (FileExists(absolutePath))
                    return absolutePath;
            }

            absolutePath = Application.streamingAssetsPath + "/Original" + relativePath;
            absolutePath = absolutePath.Replace(invalidPathSeperator, pathSeperator);
            if (FileExists(absolutePath))
                return absolutePath;

            Debug.LogError("The file \"" + relativePath + "\" was not found in any of the mod paths!");
            return "";
        }

        /// <summary>
        /// Directory counterpart of getModFile. It uses the same priority order and gives the same
        /// empty-string result plus error log when nothing matches.
        /// </summary>
        private string getModDirectory(string relativePath)
        {
            relativePath = relativePath.Replace('\\', '/');
            if (!relativePath.StartsWith("/"))
                relativePath = pathSeperator + relativePath;
            string absolutePath;

            foreach (JObject pathData in priorityPaths.arrayValues)
            {
                if (!pathData.GetValue("active").As<bool>())
                    continue;
                absolutePath = Application.streamingAssetsPath + "/Mods/" + pathData.ReadValue<string>("path", "") + relativePath;
                absolutePath = absolutePath.Replace(invalidPathSeperator, pathSeperator);
                if (DirExists(absolutePath))
                    return absolutePath;
            }

            absolutePath = Application.streamingAssetsPath + "/Original" + relativePath;
            absolutePath = absolutePath.Replace(invalidPathSeperator, pathSeperator);
            if (DirExists(absolutePath))
                return absolutePath;

            Debug.LogError("The directory \"" + relativePath + "\" was not found in any of the mod paths!");
            return "";
        }

        private string getPlatformPath(string path)
        {
            return path.Replace(invalidPathSeperator, pathSeperator);
        }

        /// <summary>
        /// Forces forward slashes on every platform, unlike GetPlatformPath, whose result depends
        /// on the separators chosen for the running platform.
        /// </summary>
        public static string GetUnityPath(string path)
        {
            return path.Replace("\\", "/");
        }

        public static string GetPlatformPath(string path)
        {
            return instance.getPlatformPath(path);
        }

        public static string GetModFile(string relativePath)
        {
            return instance.getModFile(relativePath);
        }

        public static string GetModDirectory(string relativePath)
        {
            return instance.getModDirectory(relativePath);
        }

        /// <summary>
        /// Writes the whole in-memory list back over ModData.json, including entries added by
        /// GetPathData or changed by callers.
        /// </summary>
        public static void SaveModData()
        {
            File.WriteAllText(Application.streamingAssetsPath + "/Core/ModData.json", JsonConvert.SerializeObject(instance.priorityPaths.AsObject(), Formatting.Indented));
        }

        public static bool ModPathExists(string relativePath)
        {
            return instance.modPathExists(relativePath);
        }

        /// <summary>
        /// Looks up an entry by exact, case-sensitive path. When none exists, it appends a new
        /// inactive entry at the lowest priority and returns it, so repeated calls for the same
        /// path return the same object. The new entry lives only in memory until SaveModData runs.
        /// </summary>
        public static JObject GetPathData(string path)
        {
            foreach(var pathData in instance.priorityPaths.arrayValues)
            {
                if (pathData.GetValue("path").AsString() == path)
                    return pathData;
            }

            //well, we didn't find the pathdata, so let's instance and add it
            JObject jObj = new JObject();
            jObj.values.Add("path", new JValue(path));
            jObj.values.Add("active", new JValue(false));


            instance.priorityPaths.arrayValues.Add(jObj);

            return jObj;
        }

        /// <summary>
        /// Returns null when the file is missing. The 8x8 size is only a placeholder, because
        /// Texture2D.LoadImage resizes the texture to the decoded image.
        /// </summary>
        public static Texture2D LoadImage(string absolutePath)
        {
            if (!FileExists(absolutePath))
                return null;

            Texture2D texture = new Texture2D(8,8, TextureFormat.ARGB32, false);
            texture.LoadImage(File.ReadAllBytes(absolutePath));
            texture.Apply();

            return texture;
        }

        //Unity cannonot handle case insensitive paths but Windows can - we need these two to get case insensitive functions
        public static bool FileExists(string path)
        {
            // A path whose directory does not exist fails at once, before the case-insensitive
            // search below.
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
                return false;

            // The file name is used as a search pattern, so any '*' or '?' in it matches other
            // files too. The match ignores case on every platform.
            string[] files = Directory.GetFiles(dir, Path.GetFileName(path), new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive });

            if (files != null && files.Length > 0)
                return true;

            return File.Exists(path);
        }

        public static bool DirExists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
