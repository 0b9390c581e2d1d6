// Stand-in for the XmlLayout UI library in the game's project (UI.Xml): the custom resource database asset.
namespace UI.Xml
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using UnityEditor;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Maps resource paths (PathPrefix + path below the database's folder, without extension) to assets. With
    /// MonitorContainingFolder, the entries follow the assets of the folder it sits in.
    /// </summary>
    public class XmlLayoutCustomResourceDatabase : ScriptableObject
    {
        public string PathPrefix = string.Empty;

        public bool MonitorContainingFolder;

        public bool AutomaticallyRemoveEntries;

        [SerializeField]
        private List<XmlLayoutResourceEntry> entries = new List<XmlLayoutResourceEntry>();

        /// <summary>
        /// Adds an entry for each asset in the database's folder, and with AutomaticallyRemoveEntries drops the
        /// entries whose asset is gone.
        /// </summary>
        public void LoadResourcesFromFolder()
        {
            string databasePath = AssetDatabase.GetAssetPath(this);
            if (string.IsNullOrEmpty(databasePath))
            {
                return;
            }

            string folder = Path.GetDirectoryName(databasePath).Replace('\\', '/');
            var found = new List<XmlLayoutResourceEntry>();
            foreach (string path in AssetDatabase.FindAssets(string.Empty, new[] { folder }).Select(AssetDatabase.GUIDToAssetPath).Distinct())
            {
                Object resource = path == databasePath || Directory.Exists(path) ? null : AssetDatabase.LoadAssetAtPath<Object>(path);
                if (resource != null)
                {
                    string relative = path.Substring(folder.Length + 1);
                    string name = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    found.Add(new XmlLayoutResourceEntry { path = this.PathPrefix + name, resource = resource });
                }
            }

            if (!this.AutomaticallyRemoveEntries)
            {
                found.AddRange(this.entries.Where(x => found.All(y => y.path != x.path)));
            }

            found = found.OrderBy(x => x.path, StringComparer.Ordinal).ToList();
            if (found.Count != this.entries.Count || found.Zip(this.entries, (a, b) => a.path != b.path || a.resource != b.resource).Any(x => x))
            {
                this.entries = found;
                EditorUtility.SetDirty(this);
            }
        }

        private void OnValidate()
        {
            if (this.MonitorContainingFolder)
            {
                this.LoadResourcesFromFolder();
            }
        }

        /// <summary>
        /// Refreshes the monitoring databases whose folder had assets imported, deleted or moved.
        /// </summary>
        private class FolderMonitor : AssetPostprocessor
        {
            private static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
            {
                string[] changed = importedAssets.Concat(deletedAssets).Concat(movedAssets).Concat(movedFromAssetPaths).ToArray();
                foreach (string path in AssetDatabase.FindAssets("t:" + nameof(XmlLayoutCustomResourceDatabase)).Select(AssetDatabase.GUIDToAssetPath))
                {
                    var database = AssetDatabase.LoadAssetAtPath<XmlLayoutCustomResourceDatabase>(path);
                    string folder = Path.GetDirectoryName(path).Replace('\\', '/') + "/";
                    if (database != null && database.MonitorContainingFolder && changed.Any(x => x != path && x.StartsWith(folder, StringComparison.Ordinal)))
                    {
                        database.LoadResourcesFromFolder();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A resource path and its asset.
    /// </summary>
    [Serializable]
    public class XmlLayoutResourceEntry
    {
        public string path;
        public Object resource;
    }
}
