/*
 * Holds the import settings Unity serializes for one mesh of a part model: the collider flag,
 * anti-distortion, subpart id, one material level per submesh and an optional submesh sort order.
 * PartModelImportData creates one of these per mesh and calls Refresh with values it reads from
 * the importer's user data. Apply later reads the properties back into that XML. Refresh keeps the
 * submesh map sized to the submesh count and drops a sort order override that fails validation.
 * PartMeshImportDataDrawer looks up the private fields by their string names, so renaming a field
 * breaks the inspector.
 */
using ModApi.Craft.Parts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    [Serializable]
    public class PartMeshImportData
    {
        /// <summary>
        /// Mirrors the mesh name. It becomes "[missing]" when Refresh finds no mesh.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private string _id;
        [HideInInspector]
        [SerializeField]
        private bool _initialized;
        [SerializeField]
        private bool _isCollider;
        [SerializeField]
        private bool _antiDistortion;
        [SerializeField]
        private Mesh _mesh;
        [SerializeField]
        private PartMeshMaterialLevel[] _submeshMap;
        [SerializeField]
        private int _subpartId;
        [SerializeField]
        [Tooltip("Overrides the order of the submeshes. This is a comma separated list of original submesh indices starting at 0.")]
        private string _sortOrderOverride = null;

        public PartMeshImportData()
        { }

        public PartMeshImportData(Mesh mesh)
        {
            Mesh = mesh;
        }

        public bool AntiDistortion
        {
            get { return _antiDistortion; }
            set { _antiDistortion = value; }
        }

        public bool IsCollider
        {
            get { return _isCollider; }
            set { _isCollider = value; }
        }

        public Mesh Mesh
        {
            get { return _mesh; }
            set
            {
                // A null mesh leaves an empty id rather than a null one.
                _id = value?.name ?? string.Empty;
                _mesh = value;
            }
        }

        public string SortOrderOverride => _sortOrderOverride;

        public PartMeshMaterialLevel[] SubmeshMap
        {
            get { return _submeshMap; }
            set { _submeshMap = value; }
        }

        public int SubpartId
        {
            get { return _subpartId; }
            set { _subpartId = value; }
        }

        public void Refresh(int submeshCount, bool isCollider, bool antiDistortion, string sortOrderOverride)
        {
            // With no mesh, _initialized stays false, so the first Refresh after a mesh is
            // assigned still seeds the flags.
            if (this.Mesh == null)
            {
                this._id = "[missing]";
                return;
            }

            this._id = Mesh.name;
            // Only the first Refresh copies the collider flag, anti-distortion and sort order from
            // the importer data. Later calls keep whatever the designer has set since.
            if (!_initialized)
            {
                _isCollider = isCollider;
                _antiDistortion = antiDistortion;
                _sortOrderOverride = StripInvalidCharactersForSortOrderOverride(sortOrderOverride, submeshCount);
            }

            if (_submeshMap == null)
            {
                // The first fill maps each submesh to the material level with the same number; for
                // example, 3 submeshes give levels 0, 1 and 2.
                _submeshMap = new PartMeshMaterialLevel[submeshCount];
                for (int i = 0; i < submeshCount; i++)
                {
                    _submeshMap[i] = (PartMeshMaterialLevel)i;
                }
            }
            else if (_submeshMap.Length != submeshCount)
            {
                var oldLength = _submeshMap.Length;
                // Array.Resize keeps the existing entries up to the new length. Going from 2 to 4
                // keeps entries 0 and 1 and sets entries 2 and 3 to levels 2 and 3; shrinking
                // drops the tail.
                Array.Resize(ref _submeshMap, submeshCount);
                for (int i = oldLength; i < submeshCount; i++)
                {
                    _submeshMap[i] = (PartMeshMaterialLevel)i;
                }
            }
            _initialized = true;
        }

        /// <summary>
        /// Returns the override as comma-separated integers, or an empty string when the input is
        /// blank, cannot be parsed, or is not a permutation of 0 to submeshCount-1. Each failure is
        /// logged with the mesh name.
        /// </summary>
        private string StripInvalidCharactersForSortOrderOverride(string sortOrderOverride, int submeshCount)
        {
            if (string.IsNullOrWhiteSpace(sortOrderOverride))
            {
                return string.Empty;
            }

            try
            {
                // Empty entries are dropped and each piece is trimmed, so "2, 0,,1" yields 2, 0,
                // 1. A non-numeric piece makes int.Parse throw into the catch below.
                List<int> orderOverrides = sortOrderOverride.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => int.Parse(x.Trim())).ToList();

                // Each index must appear once, the count must equal the submesh count, and every
                // index must lie below it.
                if (orderOverrides.Count != submeshCount || orderOverrides.Distinct().Count() != submeshCount)
                {
                    Debug.LogError("The number of submeshes does not match the number of indices found in the sort order override setting '"
                        + sortOrderOverride + "'. Mesh: " + (_mesh?.name ?? "unknown"));
                    return string.Empty;
                }

                // Count and uniqueness alone would accept "3,4,5" for three submeshes; this range
                // check rejects it.
                if (orderOverrides.Any(x => x < 0 || x >= submeshCount))
                {
                    Debug.LogError("One or more of the submesh indices in the sort order override setting '"
                        + sortOrderOverride + "' is out of bounds. Mesh: " + (_mesh?.name ?? "unknown"));
                    return string.Empty;
                }

                // Rebuilds the text without spaces, so "2, 0 ,1" is stored as "2,0,1".
                return string.Join(",", orderOverrides);
            }
            catch (Exception e)
            {
                Debug.LogError("An error occurred trying to process the sort order override string '" 
                    + sortOrderOverride + "'. Mesh: " + (_mesh?.name ?? "unknown"));
                Debug.LogException(e);
                return string.Empty;
            }
        }
    }
}
