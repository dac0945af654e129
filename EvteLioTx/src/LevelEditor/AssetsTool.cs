/*
 * Editor helpers that sort a source assets tree, build AssetView prefabs from models and export
 * asset bundles into a game install. Cleanup first gives every AssetView prefab an id and strips
 * its "_Logic" child. It then walks the tree so that HandleSourceAssetFile and MoveOrDeleteIfExist
 * route each file by type into fixed subfolders of its group folder. CreateAssetViewPrefab wraps a
 * model in a prefab and hands it to ConvertMeshesToColliders, and both refuse to run while a scene
 * with a LevelSetup is open.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using EvteLio.Tx.View;

namespace EvteLio.Tx.LevelEditor
{
    public static class AssetsTool
    {
        /// <summary>
        /// The slashes on both sides make a Contains test match a whole path segment, and let a
        /// group path plus a folder name plus a file name form a full path, e.g. "Source
        /// Assets/Props" + "/_Models/" + "Crate.fbx".
        /// </summary>
        const string animationsFolderName = "/_Animations/";
        const string materialsFolderName = "/_Materials/";
        const string modelsFolderName = "/_Models/";
        const string texturesFolderName = "/_Textures/";

        /// <summary>
        /// Kept between ReloadAssetBundle calls so that the next call can unload it first; it stays
        /// null after a failed load.
        /// </summary>
        public static AssetBundle assetBundle;
        /// <summary>
        /// Starts with a slash because it is appended both to Application.dataPath and to "Assets".
        /// </summary>
        public static string sceneAssetsFolder = "/Source Assets";

        /// <summary>
        /// Walks the tree depth-first, handling a folder's files before its subfolders. The folder
        /// must be project-relative, such as "Assets/Source Assets", because the paths Directory
        /// returns keep that prefix and go straight to the AssetDatabase. With onlyAssetViews set,
        /// GameObjects without an AssetView are dropped, but a main asset that is not a GameObject
        /// is still added. Results are appended, so one list can gather several folders.
        /// </summary>
        public static void GetAllPrefabsInFolder(string folder, List<Object> result, bool onlyAssetViews)
        {
            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                if (!file.EndsWith(".prefab"))
                    continue;
                Object asset = AssetDatabase.LoadMainAssetAtPath(file);
                if (asset != null)
                {
                    if (onlyAssetViews)
                    {
                        GameObject go = asset as GameObject;
                        if (go != null && go.GetComponent<AssetView>() == null)
                            continue;
                    }
                    result.Add(asset);
                }
            }

            string[] folders = Directory.GetDirectories(folder);
            foreach (string subFolder in folders)
            {
                GetAllPrefabsInFolder(subFolder, result, onlyAssetViews);
            }
        }

        /// <summary>
        /// Same walk as GetAllPrefabsInFolder, but it keeps the main asset of every file except
        /// ".meta" files, whatever its type.
        /// </summary>
        public static void GetAllObjectsInFolder(string folder, List<Object> result)
        {
            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                if (file.EndsWith(".meta"))
                    continue;
                Object asset = AssetDatabase.LoadMainAssetAtPath(file);
                if (asset != null)
                    result.Add(asset);
            }

            string[] folders = Directory.GetDirectories(folder);
            foreach (string subFolder in folders)
            {
                GetAllObjectsInFolder(subFolder, result);
            }
        }

        /// <summary>
        /// Takes an absolute folder and recursively sorts its files into their group's type
        /// folders. After its subfolders are done, a folder named exactly "Materials" (not
        /// "_Materials") is trashed along with anything still in it.
        /// </summary>
        static void CleanUpSourceAssetsFolder(string folder)
        {
            // Outside macOS the listing uses backslashes; the later Replace turns them back so
            // that the suffix test and the project path use forward slashes.
            if (Application.platform != RuntimePlatform.OSXEditor)
                folder = folder.Replace('/', '\\');

            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                HandleSourceAssetFile(file);
            }

            // Handling the files can move or trash assets, so recursion stops if the folder itself
            // is gone.
            if (!Directory.Exists(folder))
                return;

            string[] folders = Directory.GetDirectories(folder);
            foreach (string subFolder in folders)
            {
                CleanUpSourceAssetsFolder(subFolder);
            }

            folder = folder.Replace('\\', '/');
            if (folder.EndsWith("/Materials"))
            {
                // Only the length of Application.dataPath is used, so separators don't matter:
                // with dataPath "C:/P/Assets" and folder "C:/P/Assets/Source
                // Assets/Props/Materials", the result is "Assets/Source Assets/Props/Materials".
                folder = "Assets" + folder.Substring(Application.dataPath.Length);
                Debug.Log("Materials folder deleted: " + folder);
                AssetDatabase.MoveAssetToTrash(folder);
            }
        }

        /// <summary>
        /// Takes paths relative to the Assets folder, such as "Source Assets/Props/Crate.fbx". If a
        /// file already exists at the target, the source goes to the trash instead of overwriting
        /// it; otherwise the asset is moved and any error text is logged. The selection is cleared
        /// after either outcome.
        /// </summary>
        static void MoveOrDeleteIfExist(string sourcePath, string targetPath)
        {
            // The comparison ignores case, so a path that differs only in letter case counts as
            // already in place.
            if (sourcePath.ToLower() == targetPath.ToLower())
            {
                Debug.LogWarning("File already in correct location: " + sourcePath);
                return;
            }
            sourcePath = "Assets/" + sourcePath;
            targetPath = "Assets/" + targetPath;

            bool targetExists = false;
            if (Application.platform == RuntimePlatform.OSXEditor)
                targetExists = File.Exists(targetPath);
            else
                targetExists = File.Exists(targetPath.Replace('/', '\\'));

            if (targetExists)
            {
                Debug.LogWarning("Deleted file (target already exist): " + sourcePath);
                AssetDatabase.MoveAssetToTrash(sourcePath);
            }
            else
            {
                Debug.Log("Moved file: " + sourcePath + "  to: " + targetPath);
                string error = AssetDatabase.MoveAsset(sourcePath, targetPath);
                if (!string.IsNullOrEmpty(error))
                    Debug.LogError(error);
            }
            Selection.objects = new GameObject[0];
        }

        /// <summary>
        /// Used as a guard by the prefab-building features, which stop with an error while this is
        /// true.
        /// </summary>
        public static bool IsSceneAGameLevel()
        {
            return Object.FindObjectOfType<LevelSetup>() != null;
        }

        /// <summary>
        /// Ids are fixed and "_Logic" children removed before any file is moved; the file walk then
        /// starts from the absolute path under Application.dataPath.
        /// </summary>
        public static void CleanUpSourceAssetsFolder()
        {
            CleanUpIDsOnAssets();
            CleanUpSourceAssetsFolder(Application.dataPath + sceneAssetsFolder);
            Debug.Log("Finished cleaning Assets files!");
        }

        public static List<AssetView> GetAllAssetsFromProject()
        {
            List<Object> prefabs = new List<Object>();
            GetAllPrefabsInFolder("Assets/Source Assets", prefabs, true);

            List<AssetView> result = new List<AssetView>();
            foreach (Object prefab in prefabs)
            {
                GameObject go = prefab as GameObject;
                if (go == null)
                    continue;
                AssetView view = go.GetComponent<AssetView>();
                if (view == null)
                    continue;
                result.Add(view);
            }
            return result;
        }

        /// <summary>
        /// Writes to &lt;PathToGame&gt;/StreamingAssets/&lt;modFolder&gt;/Assets/ and creates that
        /// folder when it is missing, but stops with a dialog if StreamingAssets itself is absent.
        /// Each object gets a bundle name: an AssetView prefab uses its prefabID, any other asset
        /// its project path without "Assets/", so "Assets/Source Assets/Props/Crate.mat" becomes
        /// "Source Assets/Props/Crate.mat".
        /// </summary>
        public static void ExportAssetBundle(string assetBundleName, string modFolder, List<Object> objects)
        {
            string exportPath = Preferences.PathToGame + "/StreamingAssets/" + modFolder + "/Assets/";

            if (!Directory.Exists(Preferences.PathToGame + "/StreamingAssets"))
            {
                EditorUtility.DisplayDialog("Export asset bundle", "Error exporting asset bundle!\nPath to game not found.", "OK");
                return;
            }
            if (!Directory.Exists(exportPath))
                Directory.CreateDirectory(exportPath);

            List<string> ids = new List<string>(objects.Count);
            List<Object> assets = new List<Object>(objects.Count);
            bool hasErrors = false;

            for (int i = 0; i < objects.Count; i++)
            {
                string id = "";
                GameObject go = objects[i] as GameObject;
                if (go != null)
                {
                    AssetView view = go.GetComponent<AssetView>();
                    if (view != null)
                    {
                        // An uninitialized AssetView is left out with an error but does not cancel
                        // the export.
                        if (!view.assetInitialized)
                        {
                            Debug.LogError("Asset " + go.name + " is not closed! It will not be included in the AssetBundle!", go);
                            continue;
                        }
                        if (view.transform.Find("_Logic") != null)
                            Debug.LogWarning("Asset " + go.name + " contains logic geometry!", view.gameObject);
                        id = view.prefabID;
                    }
                    else
                    {
                        id = AssetDatabase.GetAssetPath(objects[i]).Substring("Assets/".Length);
                    }
                }
                else
                {
                    id = AssetDatabase.GetAssetPath(objects[i]).Substring("Assets/".Length);
                }

                // The first object with a given name keeps it and each later one is logged. Any
                // duplicate cancels the whole export before anything is built.
                if (ids.Contains(id))
                {
                    Debug.LogError("PrefabID already exists: " + id, objects[i]);
                    hasErrors = true;
                }
                else
                {
                    assets.Add(objects[i]);
                    ids.Add(id);
                }
            }

            if (hasErrors)
            {
                Debug.Log("Errors occured during exporting AssetBundle. Fix errors and try again!");
                return;
            }

            // Names are passed in the same order as the assets, so ids[i] is the name under which
            // assets[i] is stored.
            BuildPipeline.BuildAssetBundleExplicitAssetNames(assets.ToArray(), ids.ToArray(), exportPath + assetBundleName + ".unity3d",
                BuildAssetBundleOptions.CollectDependencies | BuildAssetBundleOptions.CompleteAssets | BuildAssetBundleOptions.UncompressedAssetBundle);

            // Writes one single-element array per id, with a comma after every entry but the last:
            // ids "Props/Crate" and "Props/Barrel" give "[", "\t["Props/Crate"],",
            // "\t["Props/Barrel"]" and "]".
            using (StreamWriter writer = File.CreateText(exportPath + assetBundleName + ".json"))
            {
                writer.WriteLine("[");
                for (int i = 0; i < ids.Count; i++)
                {
                    if (i < ids.Count - 1)
                        writer.WriteLine("\t[\"" + ids[i] + "\"],");
                    else
                        writer.WriteLine("\t[\"" + ids[i] + "\"]");
                }
                writer.WriteLine("]");
            }
            EditorUtility.DisplayDialog("Export asset bundle", "Source asset bundle created.\nPath : " + exportPath, "OK");
        }

        /// <summary>
        /// Goes through every prefab under the source assets folder and acts only on those with an
        /// AssetView. An empty prefabID becomes the prefab's full asset path, e.g. "Assets/Source
        /// Assets/Props/Crate.prefab". Duplicates are reported but still recorded, so every later
        /// copy is reported as well.
        /// </summary>
        public static void CleanUpIDsOnAssets()
        {
            string folder = sceneAssetsFolder;
            List<Object> prefabs = new List<Object>();
            GetAllPrefabsInFolder("Assets" + folder, prefabs, false);

            List<string> ids = new List<string>();
            foreach (Object prefab in prefabs)
            {
                GameObject go = prefab as GameObject;
                if (go == null)
                    continue;
                AssetView view = go.GetComponent<AssetView>();
                if (view == null)
                    continue;

                if (string.IsNullOrEmpty(view.prefabID))
                {
                    string newId = AssetDatabase.GetAssetOrScenePath(prefab);
                    view.prefabID = newId;
                    Debug.Log("new assetId: " + view.name + "  - id: " + newId);
                }
                if (ids.Contains(view.prefabID))
                    Debug.LogError("Asset prefabId already exists: " + view.name + "  - id: " + view.prefabID, view.gameObject);

                Transform logic = view.transform.Find("_Logic");
                if (logic != null)
                {
                    Debug.Log(view.prefabID + " containes logic GameObject - deleting it.");
                    // The "_Logic" child is removed from a temporary scene instance, which is
                    // written back over the prefab and then destroyed.
                    GameObject instance = PrefabUtility.InstantiatePrefab(prefab) as GameObject;
                    logic = instance.transform.Find("_Logic");
                    Object.DestroyImmediate(logic.gameObject);
                    PrefabUtility.ReplacePrefab(instance, prefab);
                    Object.DestroyImmediate(instance);
                }
                ids.Add(view.prefabID);
            }
            AssetDatabase.Refresh();
            Debug.Log("Finished cleaning up AssetView ids!");
        }

        /// <summary>
        /// Acts only on prefabs under "Assets/Source Assets/" whose instance carries an AssetView.
        /// Otherwise it returns without changes, and the temporary instance is destroyed on each of
        /// those returns.
        /// </summary>
        public static void ConvertMeshesToColliders(GameObject prefab)
        {
            if (IsSceneAGameLevel())
            {
                Debug.LogError("Cannot run this feature while a Level Scene is open!");
                return;
            }
            string prefabPath = AssetDatabase.GetAssetPath(prefab);
            if (!prefabPath.StartsWith("Assets/Source Assets/"))
                return;

            GameObject instance = PrefabUtility.InstantiatePrefab(prefab) as GameObject;
            AssetView view = instance.GetComponent<AssetView>();
            if (view == null)
            {
                Object.DestroyImmediate(instance);
                return;
            }

            // The geometry root is looked for in this order: the view's geometry field, a child
            // "_Geometry", a child named like the prefab, then that name with "(Clone)".
            Transform geometry = null;
            if (view.geometry != null)
                geometry = view.geometry.transform;
            if (geometry == null)
                geometry = instance.transform.Find("_Geometry");
            if (geometry == null)
                geometry = instance.transform.Find(prefab.name);
            if (geometry == null)
                geometry = instance.transform.Find(prefab.name + "(Clone)");
            if (geometry == null)
            {
                Object.DestroyImmediate(instance);
                return;
            }

            // Each MeshFilter below the geometry is matched by its lower-cased name, so
            // "Door_BoxCollider" matches "_boxcollider". A match gets a trigger collider of that
            // kind and loses its Renderer and MeshFilter. Mesh is tested before box and sphere, so
            // a name holding several markers gets a mesh collider.
            MeshFilter[] meshFilters = geometry.GetComponentsInChildren<MeshFilter>();
            foreach (MeshFilter meshFilter in meshFilters)
            {
                if (meshFilter.name.ToLower().Contains("_meshcollider"))
                {
                    MeshCollider meshCollider = meshFilter.gameObject.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = meshFilter.sharedMesh;
                    meshCollider.isTrigger = true;
                    Object.DestroyImmediate(meshFilter.GetComponent<Renderer>());
                    Object.DestroyImmediate(meshFilter);
                }
                else if (meshFilter.name.ToLower().Contains("_boxcollider"))
                {
                    BoxCollider boxCollider = meshFilter.gameObject.AddComponent<BoxCollider>();
                    boxCollider.isTrigger = true;
                    Object.DestroyImmediate(meshFilter.GetComponent<Renderer>());
                    Object.DestroyImmediate(meshFilter);
                }
                else if (meshFilter.name.ToLower().Contains("_spherecollider"))
                {
                    SphereCollider sphereCollider = meshFilter.gameObject.AddComponent<SphereCollider>();
                    sphereCollider.isTrigger = true;
                    Object.DestroyImmediate(meshFilter.GetComponent<Renderer>());
                    Object.DestroyImmediate(meshFilter);
                }
            }
            // Writes the instance back over the prefab and keeps it linked, then removes the
            // temporary instance.
            PrefabUtility.ReplacePrefab(instance, prefab, ReplacePrefabOptions.ConnectToPrefab);
            Object.DestroyImmediate(instance);
            Debug.Log("Finished created automated colliders for object " + prefabPath);
        }

        /// <summary>
        /// Takes a model path such as "Assets/Source Assets/Props/_Models/Crate.fbx" and builds
        /// "Assets/Source Assets/Props/Crate.prefab". A new prefab gets prefabID "Props/Crate".
        /// Overwriting keeps the existing root and its data and swaps only the "_Geometry" child.
        /// </summary>
        public static void CreateAssetViewPrefab(string assetPath)
        {
            if (IsSceneAGameLevel())
            {
                Debug.LogError("Cannot run this feature while a Level Scene is open!");
                return;
            }
            string assetName = assetPath.Substring(assetPath.LastIndexOf('/') + 1);
            assetName = assetName.Substring(0, assetName.LastIndexOf('.'));
            // The first '/' at or after index 22 closes the group name; in the example it sits at
            // index 26, giving "Assets/Source Assets/Props/".
            string groupFolder = assetPath.Substring(0, assetPath.IndexOf('/', 22) + 1);

            GameObject geometry, root;
            AssetView view;
            GameObject model = AssetDatabase.LoadMainAssetAtPath(assetPath) as GameObject;
            if (model == null)
                return;

            Object prefab = AssetDatabase.LoadMainAssetAtPath(groupFolder + assetName + ".prefab");
            if (prefab != null)
            {
                if (EditorUtility.DisplayDialog("Prefab already exist", "The prefab \"" + groupFolder + assetName + "\" already exists.\nOverwriting will keep the setup data, but geometry will be swapped out with new fbx.", "Overwrite existing", "Skip"))
                {
                    root = PrefabUtility.InstantiatePrefab(prefab) as GameObject;
                    view = root.GetComponent<AssetView>();
                    Transform oldGeometry = view.transform.Find("_Geometry");
                    if (oldGeometry != null)
                        Object.DestroyImmediate(oldGeometry.gameObject);
                }
                else
                {
                    Debug.Log("Asset prefab already exist : " + groupFolder + assetName + ". Prefab generation skipped.");
                    return;
                }
            }
            else
            {
                prefab = PrefabUtility.CreateEmptyPrefab(groupFolder + assetName + ".prefab");
                root = new GameObject(assetName);
                view = root.AddComponent<AssetView>();
                // Drops the trailing slash and keeps the last segment: "Assets/Source
                // Assets/Props/" gives "Props".
                string groupName = groupFolder.Substring(0, groupFolder.Length - 1);
                groupName = groupName.Substring(groupName.LastIndexOf('/') + 1);
                view.prefabID = groupName + "/" + assetName;
            }

            geometry = PrefabUtility.InstantiatePrefab(model) as GameObject;
            geometry.name = "_Geometry";
            geometry.transform.parent = root.transform;
            // Reparenting keeps the world transform, so the local position is reset to put the
            // model at the root's origin.
            geometry.transform.localPosition = Vector3.zero;

            string label = "Asset View Created";
            string[] labels = AssetDatabase.GetLabels(model);
            if (!ArrayUtility.Contains(labels, label))
            {
                ArrayUtility.Add(ref labels, label);
                AssetDatabase.SetLabels(model, labels);
            }

            view.geometry = geometry;
            PrefabUtility.ReplacePrefab(root, prefab, ReplacePrefabOptions.ConnectToPrefab);
            Object.DestroyImmediate(root);
            Debug.Log("New asset prefab created (or overwritten) : " + groupFolder + assetName);
            // The prefab lies under "Assets/Source Assets/", so the collider pass accepts it; the
            // level-scene check runs again there.
            ConvertMeshesToColliders(prefab as GameObject);
        }

        /// <summary>
        /// Takes an absolute file path containing "Source Assets/". Prefabs must sit directly in
        /// their group folder; models go to "_Models", models with "@" in their relative path go to
        /// "_Animations", the listed image types go to "_Textures" and materials go to
        /// "_Materials". Files already under a folder of the right name stay put, and other types
        /// are ignored.
        /// </summary>
        static void HandleSourceAssetFile(string path)
        {
            path = path.Replace('\\', '/');
            int index = path.IndexOf("Source Assets/");
            if (index < 0)
                return;

            // Example: ".../Assets/Source Assets/Props/sub/Crate.fbx" gives "Source
            // Assets/Props/sub/Crate.fbx" and the group path "Source Assets/Props".
            string relativePath = path.Substring(index);
            // parts[0] is always "Source Assets" and parts[1] is the group, so a file directly in
            // the source assets folder (two parts) has no group.
            string[] parts = relativePath.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            string groupPath = "";
            if (parts.Length > 2)
            {
                groupPath = parts[0] + "/" + parts[1];
            }
            else
            {
                Debug.LogError("There can not be Source Asset files outside a group folder: " + relativePath);
                return;
            }

            string extension = Path.GetExtension(path).ToLower();
            if (extension == ".meta")
                return;

            if (extension == ".prefab")
            {
                // A prefab in a subfolder, such as "Source Assets/Props/sub/Crate.prefab", moves
                // up to "Source Assets/Props/Crate.prefab".
                if (relativePath != groupPath + "/" + Path.GetFileName(relativePath))
                    MoveOrDeleteIfExist(relativePath, groupPath + "/" + Path.GetFileName(path));
                return;
            }

            if (extension == ".fbx")
            {
                if (relativePath.Contains("@"))
                {
                    // The whole path is checked, so a file in a deeper "_Animations" folder also
                    // counts as placed.
                    if (!path.Contains(animationsFolderName))
                        MoveOrDeleteIfExist(relativePath, groupPath + animationsFolderName + Path.GetFileName(relativePath));
                }
                else if (!path.Contains(modelsFolderName))
                {
                    MoveOrDeleteIfExist(relativePath, groupPath + modelsFolderName + Path.GetFileName(relativePath));
                }
                return;
            }

            // The trailing space stops partial matches such as ".tif" for a ".ti" extension, and
            // an empty extension is ruled out first.
            if (extension != "" && ".png .psd .tga .tif .tiff .jpg ".Contains(extension + " "))
            {
                if (!path.Contains(texturesFolderName))
                    MoveOrDeleteIfExist(relativePath, groupPath + texturesFolderName + Path.GetFileName(relativePath));
                return;
            }

            if (extension == ".mat")
            {
                if (!path.Contains(materialsFolderName))
                    MoveOrDeleteIfExist(relativePath, groupPath + materialsFolderName + Path.GetFileName(relativePath));
                return;
            }
        }

        /// <summary>
        /// Unloads any previous bundle together with the objects loaded from it, then loads the
        /// game's original source asset bundle. Null, with an error logged, when it can't be loaded.
        /// </summary>
        public static Object[] ReloadAssetBundle()
        {
            if (assetBundle != null)
                assetBundle.Unload(true);
            // An exception while loading is treated the same as a null result.
            try
            {
                assetBundle = AssetBundle.CreateFromFile(Preferences.PathToGame + "/StreamingAssets/Original/Assets/SourceAssets.unity3d");
            }
            catch
            {
                assetBundle = null;
            }
            if (assetBundle == null)
            {
                Debug.LogError("The source asset bundle could not be loaded from the game data folder!");
                return null;
            }
            return assetBundle.LoadAll(typeof(GameObject));
        }

        class AssetData
        {
            public string id = "";
            public string path = "";
        }
    }
}
