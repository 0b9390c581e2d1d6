using System;
using ModApi.Craft.Parts;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Represents imported asset mesh data.
    /// </summary>
	[Serializable]
	public class PartMeshImportData
	{
        #region Fields

		[HideInInspector]
		[SerializeField]
	    private string _id;

		[HideInInspector]
		[SerializeField]
		private bool _initialized;

		[SerializeField]
	    private bool _isCollider;

		[SerializeField]
	    private Mesh _mesh;

		[SerializeField]
	    private PartMeshMaterialLevel[] _submeshMap;

		[SerializeField]
		private int _subpartId;

	    #endregion

        /// <summary>
        /// Represents imported asset mesh data.
        /// </summary>
        public PartMeshImportData()
        {
            // Nothing to do here.
        }

        /// <summary>
        /// Represents imported asset mesh data.
        /// </summary>
        /// <param name="mesh">The mesh source asset.</param>
        public PartMeshImportData(Mesh mesh)
        {            
            Mesh = mesh;
        }

        #region Instance Properties

        /// <summary>
        /// Gets or sets a value indicating if the specified mesh is a collider.
        /// </summary>
        public bool IsCollider
	    {
	        get => _isCollider;
            set => _isCollider = value;
        }

        /// <summary>
        /// Gets or sets the mesh source asset.
        /// </summary>
        public Mesh Mesh
	    {
	        get => _mesh;
	        set
	        {
	            // Keeps the ID in step with the mesh name; a null mesh gives an empty ID.
	            _id = value?.name ?? string.Empty;
	            _mesh = value;
            }
	    }

        /// <summary>
        /// Gets or sets the submesh material layer map.
        /// </summary>
        public PartMeshMaterialLevel[] SubmeshMap
	    {
	        get => _submeshMap;
	        set => _submeshMap = value;
	    }

        /// <summary>
        /// Gets or sets the index of the subpart to use with the designer style metadata.
        /// </summary>
        public int SubpartId
	    {
	        get => _subpartId;
	        set => _subpartId = value;
	    }

        #endregion

	    #region Methods

	    /// <summary>
        /// Refreshes the data based on a new mesh source.
        /// </summary>
        /// <param name="submeshCount">The mesh source submesh count.</param>
        /// <param name="isCollider">Indicates if the specified mesh is a collider.</param>
        public void Refresh(int submeshCount, bool isCollider)
        {
            if (Mesh == null)
            {
                _id = "[missing]";
            }
            else
            {
                _id = Mesh.name;

                // The collider flag is taken from the importer only on first refresh, so a value
                // the user later changed is kept.
                if (!_initialized) _isCollider = isCollider;

                if (_submeshMap == null)
                {
                    _submeshMap = new PartMeshMaterialLevel[submeshCount];
                    // New maps assign submesh i to material level i, e.g. 3 submeshes map to
                    // levels 0, 1, 2.
                    for (int i = 0; i < submeshCount; i++) _submeshMap[i] = (PartMeshMaterialLevel)i;
                }
                else if (_submeshMap.Length != submeshCount)
                {
                    int oldCount = _submeshMap.Length;
                    // Resizing keeps existing user choices; only added slots get the default of
                    // level equal to their index, and shrinking drops the trailing entries.
                    Array.Resize(ref _submeshMap, submeshCount);
                    for (int i = oldCount; i < submeshCount; i++) _submeshMap[i] = (PartMeshMaterialLevel)i;
                }

                // Set only when a mesh exists, so a missing mesh does not lock in the collider
                // default.
                _initialized = true;
            }
        }

	    #endregion
	}
}
