/*
 * Adjusts models as they are imported, driven by XML stored in the importer's userData; models
 * whose userData does not start with PartModelData are left as they are. For each mesh renderer, a
 * PartMeshData element keyed by mesh name is found or created, and defaults are filled in.
 * Non-collider meshes get subpart data packed into the w channel of UV0 and have their submeshes
 * merged into one. Every handled renderer gets the single test material. Elements for meshes not
 * found in the model are pruned, and the XML is written back to userData. Unity calls
 * OnPostprocessModel, which delegates to the static ImportPartModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Importers
{
    /// <summary>
    /// Importer for part models.
    /// </summary>
    public class PartModelImporter : AssetPostprocessor
    {
        /// <summary>
        /// Called when importing a .fbx for a part. This puts the model into the correct state, with regards to its
        /// materials and its XML data. It will apply sane defaults when there is no XML data. The XML data looks
        /// something like.
        /// <code>
        /// <![CDATA[
        /// <PartModelData>
        ///   <PartMeshData id="<gameobject name>" submeshCount="2" isCollider="false" subpartId="1" submeshMap="0,1" antiDistortion="true" />
        /// </PartModelData>
        /// ]]>
        /// </code>
        /// </summary>
        /// <param name="obj">The model to import.</param>
        /// <param name="postProcessor">The postprocessor giving information about the model.</param>
        public static void ImportPartModel(GameObject obj, AssetPostprocessor postProcessor)
        {
            string assetData = postProcessor.assetImporter.userData ?? string.Empty;
            // A null userData becomes empty and fails this check, so ordinary models skip all
            // processing.
            if (!assetData.StartsWith("<PartModelData>"))
            {
                return;
            }
            Debug.Log("Importing Part Model : " + postProcessor.assetPath);

            XDocument data = null;
            try
            {
                data = XDocument.Parse(assetData);
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to read the user data while importing model: " + postProcessor.assetPath);
                Debug.LogException(ex);
            }
            // After a parse failure the error is logged and an empty root is used, so all per-mesh
            // settings are rebuilt from defaults.
            if (data == null)
            {
                data = new XDocument(new XElement("PartModelData"));
            }

            Material basePartMaterial = Project.IsEditorModProject
                ? AssetDatabase.LoadAssetAtPath<Material>("Assets/ModTools/Parts/Materials/PartEditorTestMaterial.mat")
                : AssetDatabase.LoadAssetAtPath<Material>("Assets/Content/Craft/Parts/Materials/PartEditorTestMaterial.mat");

            // Holds every mesh name seen; it is used both to report duplicates and, at the end, to
            // prune XML entries for meshes no longer present.
            List<string> meshIds = new List<string>();
            foreach (Renderer render in obj.GetComponentsInChildren<Renderer>())
            {
                string id = null;
                Mesh mesh = null;
                MeshFilter meshFilter = render.GetComponent<MeshFilter>();
                if (meshFilter != null)
                {
                    mesh = meshFilter.sharedMesh;
                }
                else if (render is SkinnedMeshRenderer)
                {
                    mesh = ((SkinnedMeshRenderer)(render)).sharedMesh;
                }
                else
                {
                    // Renderers with neither a MeshFilter nor a skinned mesh keep their materials
                    // and get no XML entry.
                    continue;
                }
                id = mesh.name;

                // A duplicate name is only logged; both meshes then resolve to the same
                // PartMeshData element.
                if (meshIds.Contains(id))
                {
                    Debug.LogError("More that one mesh in the model file shares the name '" + id + "'. Mesh names must be unique within a single model file.");
                }
                else
                {
                    meshIds.Add(id);
                }

                XElement partMeshData = data.Root.Elements("PartMeshData").Where(x => id == (string)x.Attribute("id")).FirstOrDefault();
                if (partMeshData is null)
                {
                    partMeshData = new XElement("PartMeshData", new XAttribute("id", id));
                    data.Root.Add(partMeshData);
                }
                partMeshData.SetAttributeValue("submeshCount", mesh.subMeshCount);

                XAttribute isCollider = partMeshData.Attribute("isCollider");
                if (isCollider is null)
                {
                    // Defaults to true only when the lowercased mesh name contains "collider"; an
                    // attribute already present is kept.
                    partMeshData.SetAttributeValue("isCollider", mesh.name.ToLower().Contains("collider"));
                }

                if (!((bool?)partMeshData.Attribute("isCollider") ?? false))
                {
                    int subpartId = (int?)partMeshData.Attribute("subpartId") ?? 0;
                    // Each comma-separated entry must parse as an integer, or int.Parse throws and
                    // the import of this model stops.
                    int[] submeshMap = ((string)partMeshData.Attribute("submeshMap") ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
                    List<Vector4> uvs = new List<Vector4>(mesh.vertexCount);

                    mesh.GetUVs(0, uvs);
                    // If UV0 is absent or its length differs from the vertex count, zero vectors
                    // are used so that indexing by triangle vertex stays in range.
                    if (uvs.Count != mesh.vertexCount)
                    {
                        uvs = new List<Vector4>(Enumerable.Repeat(default(Vector4), mesh.vertexCount));
                    }

                    // Identity mapping for up to 21 submeshes; sortOrder[i] is the slot that
                    // submesh i's triangles move to.
                    int[] sortOrder = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };
                    string sortOrderOverride = (string)partMeshData.Attribute("sortOrderOverride");
                    bool hasSortOrderOverride = !String.IsNullOrWhiteSpace(sortOrderOverride);
                    if (hasSortOrderOverride)
                    {
                        int[] sortOrderOverrides = sortOrderOverride.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim())).ToArray();
                        for (int i = 0; i < sortOrderOverrides.Length; i++)
                        {
                            // The override lists submesh indices in the wanted order. For example,
                            // "2,0,1" sets sortOrder[2]=0, sortOrder[0]=1 and sortOrder[1]=2, so
                            // submesh 2's triangles come first.
                            sortOrder[sortOrderOverrides[i]] = i;
                        }
                    }

                    int[][] submeshTriangles = new int[mesh.subMeshCount][];
                    for (int i = 0; i < mesh.subMeshCount; i++)
                    {
                        int debugColorIndex = submeshMap.Length > i ? submeshMap[i] : i;
                        // For example, subpartId 1 with a map entry of 2 gives 12.1. A vertex
                        // shared by several submeshes keeps the value from the last submesh
                        // written.
                        float subpartData = subpartId * 10 + debugColorIndex + 0.1f;
                        int[] triangles = submeshTriangles[sortOrder[i]] = mesh.GetTriangles(i);
                        for (int j = 0; j < triangles.Length; j++)
                        {
                            var vertUV = uvs[triangles[j]];
                            vertUV.w = subpartData;
                            uvs[triangles[j]] = vertUV;
                        }
                    }

                    mesh.SetUVs(0, uvs);
                    // Without an override, mesh.triangles already concatenates all submeshes in
                    // index order. The full list goes into submesh 0 before the count drops to 1,
                    // so no triangles are lost.
                    mesh.SetTriangles(hasSortOrderOverride ? submeshTriangles.SelectMany(x => x).ToArray() : mesh.triangles, 0);
                    mesh.subMeshCount = 1;
                }

                XAttribute antiDistortion = partMeshData.Attribute("antiDistortion");
                if (antiDistortion is null)
                {
                    partMeshData.SetAttributeValue("antiDistortion", false);
                }
                // This reads the attribute as it was before the default was written, so a missing
                // attribute means false. The check applies to collider meshes too.
                bool isAntiDistortion = (bool?)antiDistortion ?? false;

                if (isAntiDistortion)
                {
                    UpdateUVsWithQTerm(mesh);
                }

                // A single slot matches the merged single submesh.
                render.sharedMaterials = new Material[]
                {
                    basePartMaterial
                };
            }

            // Elements are collected first and removed afterwards, so the live Elements() sequence
            // is not changed while it is being enumerated.
            List<XElement> elementsToRemove = new List<XElement>();
            foreach (XElement element in data.Root.Elements())
            {
                if (!meshIds.Contains((string)element.Attribute("id")))
                {
                    elementsToRemove.Add(element);
                }
            }

            foreach (var element in elementsToRemove)
            {
                element.Remove();
            }

            // The unformatted output begins with the PartModelData root, so the prefix check
            // passes on the next import.
            postProcessor.assetImporter.userData = data.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Updates the uv mapping of all center-facing vertices q-term for anti-distortion calculations.
        /// </summary>
        /// <param name="mesh">Mesh to be updated with q term uvs</param>
        public static void UpdateUVsWithQTerm(Mesh mesh)
        {
            // UV0 carries per-vertex data whose w channel holds subpart data. UV1 marks vertices
            // to process: a negative x, or an index past UV1's count, means the vertex is skipped.
            var uvs = new List<Vector4>();
            mesh.GetUVs(0, uvs);
            var vertices = mesh.vertices;

            var centerUVs = new List<Vector2>();
            mesh.GetUVs(1, centerUVs);

            var processedVertices = 0;
            var skippedVertices = 0;

            // If either precondition fails, the error is logged and the mesh is left unchanged,
            // with both counts at zero.
            if (centerUVs == null || centerUVs.Count == 0)
            {
                Debug.LogError("Could not find second UV set on mesh.");
            }
            else if (uvs?.Count != vertices.Length)
            {
                Debug.LogError(string.Format("Mesh UV count ({0}) does not match vertex count ({1})", uvs.Count, vertices.Length));
            }
            else
            {

                for (var i = 0; i < vertices.Length; i++)
                {
                    var vertex = vertices[i];
                    var centerData = uvs[i];

                    if (i >= centerUVs.Count || centerUVs[i].x < 0)
                    {
                        skippedVertices++;
                        continue;
                    }

                    // Modify anti-distortion data to only account for XZ distance from center, relative to the radius of the attached subpart
                    var centerVector = new Vector3(vertex.x, 0, vertex.z);
                    // This is the distance from the mesh origin in the XZ plane; for example,
                    // vertex (3, 5, 4) gives 5.
                    var distanceFromCenter = centerVector.magnitude;
                    // UV0's x and y are scaled by that distance, z becomes distance minus 1, and w
                    // is kept. For example, (0.5, 0.2, *, 12.1) at distance 5 becomes (2.5, 1.0,
                    // 4, 12.1).
                    uvs[i] = new Vector4(centerData.x * distanceFromCenter, centerData.y * distanceFromCenter, distanceFromCenter - 1.0f, uvs[i].w);
                    processedVertices++;
                }

                mesh.SetUVs(0, uvs);

            }

            // The counts are logged even when an error branch was taken.
            Debug.LogFormat("UpdateUVsWithQTerm finished. Processed {0} vertices and skipped {1} vertices.", processedVertices, skippedVertices);
        }

        /// <summary>
        /// This is called when finished postprocessing a model.
        /// </summary>
        /// <param name="obj">The imported object.</param>
        public void OnPostprocessModel(GameObject obj)
        {
            ImportPartModel(obj, this);
        }
    }
}
