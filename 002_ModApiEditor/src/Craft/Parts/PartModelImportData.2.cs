using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ModApi.Craft.Parts;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Represents a part 3D model and corresponding mesh data.
    /// </summary>
    [Serializable]
    public class PartModelImportData
    {
        /// <summary>
        /// Initializes a new instance of the PartModelImportData class.
        /// </summary>
        public PartModelImportData()
        {
            // Placeholder shown until Refresh replaces it with the model name, or with "[missing]"
            // when no model importer is found.
            this._id = "[new]";
        }

        /// <summary>
        /// Gets or sets the meshes.
        /// </summary>
        public List<PartMeshImportData> Meshes
        {
            get => this._meshes;
            set => this._meshes = value;
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public GameObject Model
        {
            get => this._model;
            set => this._model = value;
        }

        /// <summary>
        /// Applies changes in the current instance to the model import settings.
        /// </summary>
        public void Apply()
        {
            // Nothing to write without a model, so this returns silently instead of logging.
            if (this.Model == null) return;
            var modelImporter = this.GetModelImporter();

            if (modelImporter == null)
            {
                Debug.LogError("Unable to apply changes for model '" + this.Model.name + "' because the model importer could not be created.");
                return;
            }

            // Unreadable user data is logged and then replaced by a fresh document, so existing
            // settings in it are overwritten on save.
            XDocument userData = null;
            if (!string.IsNullOrWhiteSpace(modelImporter.userData))
            {
                try
                {
                    userData = XDocument.Parse(modelImporter.userData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Unable to read the user data while aplyilng model import data for model '" + this.Model.name + "'", this.Model);
                    Debug.LogException(e);
                }
            }
            if (userData == null) userData = new XDocument(new object[] { new XElement("PartModelData") });

            // Meshes are matched to stored elements by mesh name, so two meshes sharing a name
            // write to the same element.
            foreach (var meshData in this.Meshes)
            {
                var id = meshData.Mesh.name;
                var element = userData.Root.Elements("PartMeshData").Where(x => id == (string)x.Attribute("id")).FirstOrDefault();
                // Guarantees at least one submesh entry so the map and count below are never
                // empty.
                if (meshData.SubmeshMap == null) meshData.SubmeshMap = new PartMeshMaterialLevel[1];
                if (element == null)
                {
                    element = new XElement("PartMeshData", new XAttribute("id", id));
                    // Submesh count is written only when the element is created and is left
                    // unchanged for existing elements.
                    element.SetAttributeValue("submeshCount", meshData.SubmeshMap.Length);
                    userData.Root.Add(element);
                }

                element.SetAttributeValue("isCollider", meshData.IsCollider);
                element.SetAttributeValue("subpartId", meshData.SubpartId);
                // Levels are stored as comma separated integers in submesh order, for example
                // "0,2,1" for three submeshes.
                element.SetAttributeValue("submeshMap", string.Join(",", meshData.SubmeshMap.Select(x => ((int)x).ToString()).ToArray()));
            }

            var newUserData = userData.ToString(SaveOptions.DisableFormatting);
            // Reimport only when the serialized text differs, which avoids a reimport on every
            // save that changes nothing.
            if (modelImporter.userData != newUserData)
            {
                modelImporter.userData = newUserData;
                modelImporter.SaveAndReimport();
            }
        }

        /// <summary>
        /// Gets the model importer.
        /// </summary>
        /// <returns>The model importer.</returns>
        public ModelImporter GetModelImporter()
        {
            if (this._model == null) return null;
            var path = AssetDatabase.GetAssetPath(this._model);
            // Assets outside the asset database give a path with no importer, which makes the cast
            // below return null.
            if (path == null) return null;

            var assetImporter = AssetImporter.GetAtPath(path);
            return (assetImporter) as ModelImporter;
        }

        /// <summary>
        /// Refreshes the settings.
        /// </summary>
        public void Refresh()
        {
            var modelImporter = this.GetModelImporter();

            // A missing importer clears the model and meshes so stale mesh data is not kept for a
            // deleted or non-model asset.
            if (modelImporter == null)
            {
                this._model = null;
                this._id = "[missing]";
                this._meshes.Clear();
                return;
            }

            this._id = this.Model.name;
            if (this.Meshes == null) this.Meshes = new List<PartMeshImportData>();
            // Existing entries are reused by mesh reference to keep their settings, and each is
            // removed once matched so it pairs with one mesh only.
            var previousMeshes = Meshes;
            // Meshes that no longer exist in the asset are dropped because only found meshes are
            // added to this new list.
            this.Meshes = new List<PartMeshImportData>(Meshes.Count);

            var subAssets = AssetDatabase.LoadAllAssetsAtPath(AssetDatabase.GetAssetPath(this.Model));
            foreach (var subAsset in subAssets)
            {
                var mesh = subAsset as Mesh;
                if (mesh == null) continue;
                var meshData = previousMeshes.Where(x => x.Mesh == mesh).FirstOrDefault();
                if (meshData == null)
                {
                    meshData = new PartMeshImportData(mesh);
                }
                else
                {
                    previousMeshes.Remove(meshData);
                }
                this.Meshes.Add(meshData);
            }

            XDocument userData = null;
            if (!string.IsNullOrWhiteSpace(modelImporter.userData))
            {
                try
                {
                    userData = XDocument.Parse(modelImporter.userData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Unable to read the user data while refreshing model import data for model '" + this.Model.name + "'", this.Model);
                    Debug.LogException(e);
                }
            }
            if (userData == null) userData = new XDocument(new object[] { new XElement("PartModelData") });

            foreach (var meshData in this.Meshes)
            {
                var id = meshData.Mesh.name;
                var element = userData.Root.Elements("PartMeshData").Where(x => id == (string)x.Attribute("id")).FirstOrDefault();
                // Stored values win; otherwise the mesh's own submesh count is used.
                var submeshCount = (int?) element?.Attribute("submeshCount") ?? meshData.Mesh.subMeshCount;
                // Without stored data, a mesh whose name contains "collider" in any case defaults
                // to being a collider.
                var isCollider = (bool?) element?.Attribute("isCollider") ?? id.ToLower().Contains("collider");

                meshData.Refresh(submeshCount, isCollider);
            }
        }

        [HideInInspector]
        [SerializeField]
        private string _id;

        [SerializeField]
        private List<PartMeshImportData> _meshes;

        [SerializeField]
        private GameObject _model;
    }
}
