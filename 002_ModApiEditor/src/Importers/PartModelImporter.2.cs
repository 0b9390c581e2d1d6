using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Importers
{
    public class PartModelImporter : AssetPostprocessor
    {
        #region Public Methods

        public static void ImportPartModel(GameObject obj, AssetPostprocessor postProcessor)
        {
            // Only models whose importer userData starts with a <PartModelData> XML document are
            // treated as parts; all other models are left alone.
            string userData = postProcessor.assetImporter.userData ?? string.Empty;

            if (userData.StartsWith("<PartModelData>") == false)
            {
                return;
            }

            Debug.Log("Importing Part Model : " + postProcessor.assetPath);

            XDocument modelMetadata = null;

            try
            {
                modelMetadata = XDocument.Parse(userData);
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to read the user data while importing model: " + postProcessor.assetPath);
                Debug.LogException(e);
            }

            // When the userData fails to parse, the import continues with empty metadata. The
            // broken data is overwritten when userData is written back at the end.
            if (modelMetadata == null)
            {
                modelMetadata = new XDocument(new XElement("PartModelData"));
            }

            Material testMaterial = Project.IsEditorModProject
                ? AssetDatabase.LoadAssetAtPath<Material> ("Assets/ModTools/Parts/Materials/PartEditorTestMaterial.mat")
                : AssetDatabase.LoadAssetAtPath<Material> ("Assets/Content/Craft/Parts/Materials/PartEditorTestMaterial.mat");

            var meshIds = new List<string>();

            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
            {
                string meshId;
                Mesh sharedMesh = null;
                var meshFilter = renderer.GetComponent<MeshFilter>();

                if (meshFilter != null)
                {
                    sharedMesh = meshFilter.sharedMesh;
                }
                else if (renderer is SkinnedMeshRenderer)
                {
                    sharedMesh = ((SkinnedMeshRenderer) renderer).sharedMesh;
                }
                else
                {
                    continue;
                }

                meshId = sharedMesh.name;

                // A duplicate mesh name is logged but still processed, and both meshes share one
                // PartMeshData element.
                if (meshIds.Contains(meshId))
                {
                    Debug.LogError("More that one mesh in the model file shares the name '" + meshId + "'. Mesh names must be unique within a single model file.");
                }
                else
                {
                    meshIds.Add(meshId);
                }

                XElement partMeshData = modelMetadata.Root.Elements("PartMeshData").Where(x => meshId == (string) x.Attribute("id")).FirstOrDefault();

                if (partMeshData == null)
                {
                    partMeshData = new XElement("PartMeshData", new XAttribute("id", meshId));
                    modelMetadata.Root.Add(partMeshData);
                }

                // Remember how many submeshes we have.
                partMeshData.SetAttributeValue("submeshCount", sharedMesh.subMeshCount);

                XAttribute isColliderAttribute = partMeshData.Attribute("isCollider");

                if (isColliderAttribute == null)
                {
                    // The default is written to the XML but not read back here. On a first import,
                    // isCollider below is therefore false even when the name contains "collider".
                    partMeshData.SetAttributeValue("isCollider", sharedMesh.name.ToLower().Contains("collider"));
                }

                // A null attribute gives false.
                bool isCollider = (bool?) isColliderAttribute ?? false;

                // Annotate mesh UVs
                // UV channel 0:
                //  u,v  := texture coordinate
                //  w    := part piece ID + submesh ID ( (int part id)X.(int submeshmap[submesh.index]) )

                if (isCollider == false)
                {
                    // Defaults apply when attributes are missing: subpartId 0, and each submesh
                    // maps to its own index.
                    int subpartId = (int?) partMeshData.Attribute("subpartId") ?? 0;
                    int[] submeshMap = ((string) partMeshData.Attribute("submeshMap") ?? string.Empty)
                        .Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => int.Parse(x)).ToArray();

                    var uv0 = new List<Vector4>(sharedMesh.vertexCount);

                    sharedMesh.GetUVs(0, uv0);

                    if (uv0.Count != sharedMesh.vertexCount)
                    {
                        // Meshes without a full UV0 set get zeroed UVs, so there is a slot to
                        // store w in.
                        uv0 = new List<Vector4>(Enumerable.Repeat(new Vector4(), sharedMesh.vertexCount));
                    }

                    for (int i = 0; i < sharedMesh.subMeshCount; ++i)
                    {
                        int mappedValue = submeshMap.Length > i
                            ? submeshMap[i]
                            : i;

                        // Encodes subpart and submesh together, for example subpartId 3 with
                        // mapped submesh 2 gives 32, and 32.1 is stored. A mapped value of 10 or
                        // more spills into the next subpart's range.
                        float piece   = subpartId * 10.0f + mappedValue;
                        float useBump = piece + 0.1f;

                        int[] subTriangles = sharedMesh.GetTriangles(i);

                        for (int j = 0; j < subTriangles.Length; ++j)
                        {
                            Vector4 uv0j = uv0[subTriangles[j]];

                            uv0j.w                    = useBump;
                            uv0[subTriangles[j]] = uv0j;
                        }
                    }

                    // need to force an index refresh of the UV's
                    sharedMesh.SetUVs(0, uv0);
                    // Merges every submesh's triangles into submesh 0 before reducing the count to
                    // 1. After that, the w value is the only thing left that tells the submeshes
                    // apart.
                    sharedMesh.SetTriangles(sharedMesh.triangles, 0);
                    sharedMesh.subMeshCount = 1;
                }

                renderer.sharedMaterials = new[] { testMaterial };
            }

            // Elements are collected first and removed afterwards, because removing them while
            // enumerating would break the loop.
            var unusedPartMeshData = new List<XElement>();

            foreach (XElement partMeshDataElement in modelMetadata.Root.Elements())
            {
                if (meshIds.Contains((string) partMeshDataElement.Attribute("id")) == false)
                {
                    unusedPartMeshData.Add(partMeshDataElement);
                }
            }

            foreach (XElement element in unusedPartMeshData)
            {
                element.Remove();
            }

            // Saves the updated metadata back to the importer, including defaults and the submesh
            // counts.
            postProcessor.assetImporter.userData = modelMetadata.ToString(SaveOptions.DisableFormatting);
        }

        public void OnPostprocessModel(GameObject obj)
        {
            ImportPartModel(obj, this);
        }

        #endregion Public Methods
    }
}
