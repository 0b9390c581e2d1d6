// Stand-in for the Unity editor API (PrefabUtility, GameObjectUtility, Experimental.SceneManagement.PrefabStage and
// PrefabStageUtility): prefab assets are GameObject trees kept by path (and written as text dumps); instances remember
// their source prefab; loaded contents and the open prefab stage live alone in their own scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum InteractionMode
    {
        AutomatedAction,
    }

    public static class PrefabUtility
    {
        private static readonly HashSet<GameObject> Contents = new HashSet<GameObject>();

        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath) => SaveAsPrefabAsset(instanceRoot, assetPath, out _);

        /// <summary>
        /// Saves a copy of the tree (nested prefab instances keep their links) as the prefab at the path; an existing
        /// prefab asset keeps its root object. The root is named after the file.
        /// </summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath, out bool success)
        {
            success = false;
            assetPath = AssetDatabase.Normalize(assetPath);
            string dir = Path.GetDirectoryName(assetPath);
            if (Object.IsNull(instanceRoot) || !assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) || (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)))
            {
                Debug.LogError($"Can't save prefab to '{assetPath}': invalid object, not a .prefab path, or the folder does not exist.");
                return null;
            }

            AssetDatabase.Entry e = File.Exists(assetPath) ? AssetDatabase.GetEntry(assetPath) : null;
            GameObject root;
            if (e?.Main is GameObject old && e.Scene != null)
            {
                root = old == instanceRoot ? old : ObjectCloner.CloneTree(instanceRoot, old, out _);
            }
            else
            {
                root = ObjectCloner.CloneTree(instanceRoot, null, out _);
                var scene = new SceneData(assetPath) { IsAsset = true };
                ModelReader.MoveToScene(root, scene);
                e = AssetDatabase.Register(assetPath, root);
                e.Scene = scene;
            }

            root.name = Path.GetFileNameWithoutExtension(assetPath);
            root._prefabInstanceOf = null;
            AssetDatabase.Commit(e);
            success = true;
            return root;
        }

        /// <summary>A copy of the prefab asset under the parent, linked to the asset.</summary>
        public static Object InstantiatePrefab(Object assetComponentOrGameObject, Transform parent)
        {
            GameObject asset = assetComponentOrGameObject as GameObject ?? (assetComponentOrGameObject as Component)?.gameObject;
            string path = AssetDatabase.GetAssetPath(asset);
            if (asset == null || path.Length == 0 || asset.transform.parent != null)
            {
                Debug.LogError("InstantiatePrefab: the object is not a prefab asset root.");
                return null;
            }

            GameObject instance = ObjectCloner.CloneTree(asset, null, out Dictionary<Object, Object> map);
            instance._prefabInstanceOf = path;
            instance.transform.SetParentInternal(parent);
            return map[assetComponentOrGameObject];
        }

        /// <summary>An editable copy of the prefab, alone in its own scene.</summary>
        public static GameObject LoadPrefabContents(string assetPath)
        {
            assetPath = AssetDatabase.Normalize(assetPath);
            if (!(AssetDatabase.GetEntry(assetPath)?.Main is GameObject asset) || !assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"Path: {assetPath}, is not a valid Prefab Asset.");
            }

            GameObject copy = ObjectCloner.CloneTree(asset, null, out _);
            ModelReader.MoveToScene(copy, new SceneData(assetPath));
            Contents.Add(copy);
            return copy;
        }

        public static void UnloadPrefabContents(GameObject contentsRoot)
        {
            if (Object.IsNull(contentsRoot) || !Contents.Remove(contentsRoot))
            {
                Debug.LogError("Specified object is not part of Prefab contents");
                return;
            }

            contentsRoot.OnDestroyObject();
        }

        public static bool IsAnyPrefabInstanceRoot(GameObject gameObject) => !Object.IsNull(gameObject) && gameObject._prefabInstanceOf != null;

        public static bool IsPartOfPrefabAsset(Object componentOrGameObject) =>
            (componentOrGameObject as GameObject ?? (componentOrGameObject as Component)?.gameObject)?.transform.root.gameObject._scene?.IsAsset == true;

        /// <summary>
        /// The prefab path of the nearest instance root at or above the object (for an object of a prefab asset: that
        /// asset's path); "" when there is none.
        /// </summary>
        public static string GetPrefabAssetPathOfNearestInstanceRoot(Object instance)
        {
            for (Transform t = (instance as GameObject ?? (instance as Component)?.gameObject)?.transform; t != null; t = t.parent)
            {
                if (t.gameObject._prefabInstanceOf != null)
                {
                    return t.gameObject._prefabInstanceOf;
                }
            }

            return IsPartOfPrefabAsset(instance) ? AssetDatabase.GetAssetPath(instance) : string.Empty;
        }

        /// <summary>Compares the instance's dump with its asset's (the root's name and position are default overrides).</summary>
        public static bool HasPrefabInstanceAnyOverrides(GameObject instanceRoot, bool includeDefaultOverrides)
        {
            if (!IsAnyPrefabInstanceRoot(instanceRoot) || !(AssetDatabase.LoadMainAssetAtPath(instanceRoot._prefabInstanceOf) is GameObject asset))
            {
                return false;
            }

            System.Text.Json.Nodes.JsonObject a = AssetDump.Tree(asset), b = AssetDump.Tree(instanceRoot);
            b.Remove("prefabInstance");
            foreach (System.Text.Json.Nodes.JsonObject j in includeDefaultOverrides ? new System.Text.Json.Nodes.JsonObject[0] : new[] { a, b })
            {
                j.Remove("name");
                var transform = (System.Text.Json.Nodes.JsonObject)j["components"][0]["fields"];
                transform.Remove("m_LocalPosition");
                transform.Remove("m_LocalRotation");
            }

            return a.ToJsonString() != b.ToJsonString();
        }

        /// <summary>Writes the instance back into its source prefab asset (keeping the asset root's name and position).</summary>
        public static void ApplyPrefabInstance(GameObject instanceRoot, InteractionMode action)
        {
            if (!IsAnyPrefabInstanceRoot(instanceRoot) || !(AssetDatabase.GetEntry(instanceRoot._prefabInstanceOf) is AssetDatabase.Entry e) || !(e.Main is GameObject asset))
            {
                throw new ArgumentException("Calling apply on a GameObject that is not the root of a connected Prefab instance.");
            }

            // Other loaded instances without overrides follow the asset, as Unity's instances do.
            var others = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g != instanceRoot && g._prefabInstanceOf == e.Path && !HasPrefabInstanceAnyOverrides(g, false)).ToList();
            CopyKeepingRoot(instanceRoot, asset, null);
            AssetDatabase.Commit(e);
            foreach (GameObject other in others)
            {
                CopyKeepingRoot(asset, other, e.Path);
                if (AssetDatabase.GetAssetPath(other) is string owner && owner.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
                {
                    AssetDatabase.Commit(AssetDatabase.GetEntry(owner));
                }
            }
        }

        private static void CopyKeepingRoot(GameObject source, GameObject target, string link)
        {
            (string name, Vector3 position, Quaternion rotation) = (target.name, target.transform.localPosition, target.transform.localRotation);
            ObjectCloner.CloneTree(source, target, out _);
            target.name = name;
            target._prefabInstanceOf = link;
            target.transform.localPosition = position;
            target.transform.localRotation = rotation;
        }

        internal static void Reset() => Contents.Clear();
    }

    public static class GameObjectUtility
    {
        /// <summary>Reparents and resets the local transform; the child takes the parent's layer.</summary>
        public static void SetParentAndAlign(GameObject child, GameObject parent)
        {
            if (parent != null)
            {
                child.transform.SetParent(parent.transform, false);
                child.transform.localPosition = Vector3.zero;
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;
                child.layer = parent.layer;
            }
        }
    }
}

namespace UnityEditor.Experimental.SceneManagement
{
    /// <summary>The open Prefab Mode: an editable copy of a prefab asset alone in its own scene.</summary>
    public sealed class PrefabStage
    {
        internal PrefabStage(string path, GameObject root) => (this.assetPath, this.prefabContentsRoot) = (path, root);

        public string assetPath { get; }
        public string prefabAssetPath => this.assetPath;
        public GameObject prefabContentsRoot { get; }

        public void ClearDirtiness()
        {
        }
    }

    public static class PrefabStageUtility
    {
        private static PrefabStage _current;

        public static PrefabStage GetCurrentPrefabStage() => _current != null && !Object.IsNull(_current.prefabContentsRoot) ? _current : null;

        /// <summary>The open stage if the object is part of its contents, else null.</summary>
        public static PrefabStage GetPrefabStage(GameObject gameObject) =>
            gameObject != null && GetCurrentPrefabStage()?.prefabContentsRoot == gameObject.transform.root.gameObject ? _current : null;

        /// <summary>Opens Prefab Mode for an asset (AssetDatabase.OpenAsset of a prefab); the previous stage closes.</summary>
        internal static void Open(string path)
        {
            if (GetCurrentPrefabStage() != null)
            {
                PrefabUtility.UnloadPrefabContents(_current.prefabContentsRoot);
            }

            _current = new PrefabStage(path, PrefabUtility.LoadPrefabContents(path));
        }

        internal static void Reset()
        {
            _current = null;
            PrefabUtility.Reset();
        }
    }
}
