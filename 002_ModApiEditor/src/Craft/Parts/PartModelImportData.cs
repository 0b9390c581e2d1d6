/*
 * Links one model asset to a list of PartMeshImportData entries, one per mesh inside the asset.
 * Their settings are stored as XML in the user data of the asset's ModelImporter: a PartModelData
 * root holds one PartMeshData element per mesh, matched to the mesh by name through its id
 * attribute. Refresh rebuilds the mesh list from the asset and passes each entry its stored
 * settings, or defaults, through PartMeshImportData.Refresh. Apply writes the entries back into
 * that XML and reimports the model only when the text has changed, working on Meshes as Refresh
 * left it.
 */
using ModApi.Craft.Parts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    [Serializable]
    public class PartModelImportData
    {
        [HideInInspector]
        [SerializeField]
        private string _id;
        [SerializeField]
        private List<PartMeshImportData> _meshes;
        [SerializeField]
        private GameObject _model;

        public PartModelImportData()
        {
            // New entries show "[new]" until a Refresh sets the model's name or "[missing]".
            _id = "[new]";
        }

        public List<PartMeshImportData> Meshes
        {
            get { return _meshes; }
            set { _meshes = value; }
        }

        public GameObject Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public void Apply()
        {
            if (Model == null)
            {
                return;
            }

            var modelImporter = GetModelImporter();
            if(modelImporter == null)
            {
                Debug.LogError("Unable to apply changes for model '" + Model.name + "' because the model importer could not be created.");
                return;
            }

            XDocument metaData = null;
            if (!string.IsNullOrWhiteSpace(modelImporter.userData))
            {
                try
                {
                    metaData = XDocument.Parse(modelImporter.userData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Unable to read the user data while aplyilng model import data for model '" + Model.name + "'", Model);
                    Debug.LogException(e);
                }

            }

            // If the stored text could not be parsed, a new empty document is used here, so this
            // Apply replaces the unreadable data.
            if (metaData == null)
            {
                metaData = new XDocument(new XElement("PartModelData"));
            }

            foreach(var meshImportData in Meshes)
            {
                var id = meshImportData.Mesh.name;
                // Elements are matched by mesh name, so two meshes with the same name share the
                // first matching element.
                var meshData = metaData.Root.Elements("PartMeshData").Where(x => id == (string)x.Attribute("id")).FirstOrDefault();
                if(meshImportData.SubmeshMap == null)
                {
                    // An entry that was never refreshed gets a single-submesh map at level 0.
                    meshImportData.SubmeshMap = new PartMeshMaterialLevel[] { 0 };
                }

                if (meshData == null)
                {
                    // submeshCount is written only when the element is created. Later Applies
                    // leave it unchanged, and Refresh prefers it over the mesh's own count.
                    meshData = new XElement("PartMeshData", new XAttribute("id", id));
                    meshData.SetAttributeValue("submeshCount", meshImportData.SubmeshMap.Length);
                    metaData.Root.Add(meshData);
                }

                meshData.SetAttributeValue("isCollider", meshImportData.IsCollider);
                meshData.SetAttributeValue("subpartId", meshImportData.SubpartId);
                meshData.SetAttributeValue("submeshMap", string.Join(",", meshImportData.SubmeshMap.Select(x => ((int)x).ToString())));
                meshData.SetAttributeValue("antiDistortion", meshImportData.AntiDistortion);
                // An empty override removes any stored attribute rather than writing an empty one.
                if (!string.IsNullOrWhiteSpace(meshImportData.SortOrderOverride))
                {
                    meshData.SetAttributeValue("sortOrderOverride", meshImportData.SortOrderOverride);
                }
                else if (meshData.Attribute("sortOrderOverride") != null)
                {
                    meshData.Attribute("sortOrderOverride").Remove();
                }
            }

            // Produces compact text such as <PartModelData><PartMeshData id="Body"
            // submeshCount="2" isCollider="false" subpartId="0" submeshMap="0,1"
            // antiDistortion="false" /></PartModelData>. Comparing it with the stored text skips
            // the reimport when nothing changed.
            var data = metaData.ToString(SaveOptions.DisableFormatting);
            if (modelImporter.userData != data)
            {
                modelImporter.userData = data;
                modelImporter.SaveAndReimport();
            }
        }

        public ModelImporter GetModelImporter()
        {
            // Returns null when no model is set, or when the asset's importer is not a
            // ModelImporter, because the as cast yields null for other importer types.
            if(_model == null)
            {
                return null;
            }

            var assetPath = AssetDatabase.GetAssetPath(_model);
            if (assetPath == null)
            {
                return null;
            }

            var assetImporter = AssetImporter.GetAtPath(assetPath);
            return assetImporter as ModelImporter;
        }

        public void Refresh()
        {
            var assetImporter = GetModelImporter();
            if (assetImporter == null)
            {
                // A model whose importer cannot be found is cleared, together with its mesh
                // entries.
                _model = null;
                _id = "[missing]";
                _meshes?.Clear();
                return;
            }

            this._id = Model.name;

            if(this.Meshes == null)
            {
                this.Meshes = new List<PartMeshImportData>();
            }

            // Old entries are matched to the asset's meshes by reference, and each match is
            // removed from the old list. Entries for meshes no longer in the asset are dropped,
            // new meshes get fresh entries, and the order follows what LoadAllAssetsAtPath
            // returns.
            var existingMeshData = this.Meshes;
            this.Meshes = new List<PartMeshImportData>(this.Meshes.Count);
            var allAssets = AssetDatabase.LoadAllAssetsAtPath(AssetDatabase.GetAssetPath(this.Model));
            foreach (var asset in allAssets)
            {
                var mesh = asset as Mesh;
                if (mesh == null)
                {
                    continue;
                }

                var meshData = existingMeshData.FirstOrDefault(x => x.Mesh == mesh);
                if (meshData == null)
                {
                    meshData = new PartMeshImportData(mesh);
                }
                else
                {
                    existingMeshData.Remove(meshData);
                }

                this.Meshes.Add(meshData);
            }

            XDocument metaData = null;
            if (!string.IsNullOrWhiteSpace(assetImporter.userData))
            {
                try
                {
                    metaData = XDocument.Parse(assetImporter.userData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Unable to read the user data while refreshing model import data for model '" + Model.name + "'", Model);
                    Debug.LogException(e);
                }

            }

            if (metaData == null)
            {
                metaData = new XDocument(new XElement("PartModelData"));
            }

            foreach (var meshData in Meshes)
            {
                var id = meshData.Mesh.name;
                var data = metaData.Root.Elements("PartMeshData").Where(x => id == (string)x.Attribute("id")).FirstOrDefault();
                // Stored attributes take priority. Missing ones fall back to the mesh's submesh
                // count, to a name containing "collider" in any case (so "Wheel_Collider" counts
                // as a collider), to no anti-distortion and to no override. With no element, data
                // is null and every value falls back.
                int submeshCount = (int?)data?.Attribute("submeshCount") ?? meshData.Mesh.subMeshCount;
                bool isCollider = (bool?)data?.Attribute("isCollider") ?? id.ToLower().Contains("collider");
                bool antiDistortion = (bool?)data?.Attribute("antiDistortion") ?? false;
                string sortOrderOverride = (string)data?.Attribute("sortOrderOverride");
                meshData.Refresh(submeshCount, isCollider, antiDistortion, sortOrderOverride);
            }
        }
    }
}
