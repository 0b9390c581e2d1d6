/*
 * Adds inspector tools to the part manager component for saving, validating and creating parts and
 * related assets in the Unity editor. OnEnable loads the part prefab list. In editor mod projects
 * only, it also builds the cascading part, subpart and style popups and the stock-part clone list,
 * which OnInspectorGUI then reads and updates. Most create buttons copy the typed text into a
 * local, clear the field, and queue the real work on EditorApplication.delayCall so it runs after
 * the current inspector pass. Each popup keeps parallel arrays of display names and ids that share
 * one selected index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ModApi.Craft.Parts.Editor;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Draws the PartManager inspector; every field below is UI state held by this editor instance
    /// rather than by the component, and is rebuilt in OnEnable.
    /// </summary>
    [CustomEditor(typeof(ModApi.Craft.Parts.Editor.PartManager))]
	public class PartManagerEditor : UnityEditor.Editor
	{
        /// <summary>
        /// Renders the inspector GUI.
        /// </summary>
        public override void OnInspectorGUI()
        {
            // Draws the component's default serialized fields first, so the custom tools appear
            // beneath them.
            base.OnInspectorGUI();

            GUILayout.Space(20.0f);
            GUILayout.BeginHorizontal();                
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(new GUIContent("Save All Parts", "Saves all parts defined as child objects of this manager."), GUILayout.Width(300.0f)))
            {
                SaveAllParts();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(20.0f);
            EditorGUILayout.LabelField("Create New Part");
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.LabelField("Part ID", GUILayout.Width(75.0f));
            _createPartId = EditorGUILayout.TextField(GUIContent.none, _createPartId, GUILayout.Width(170.0f));                
            if (GUILayout.Button("Create Part", GUILayout.Width(120.0f)))
            {
                // Part creation runs immediately rather than deferred. Only when CreatePart
                // returns a non-blank path that loads as a GameObject is the field cleared, the
                // prefab opened and the parts list reloaded so the new part appears below;
                // otherwise the typed ID stays for correction.
                string assetPath = PartUtility.CreatePart(_createPartId);
                if (!string.IsNullOrWhiteSpace(assetPath))
                {
                    GameObject obj = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
                    if (obj != null)
                    {
                        _createPartId = string.Empty;
                        AssetDatabase.OpenAsset(obj);
                        RefreshParts();
                    }
                }                  
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(20.0f);
            EditorGUILayout.LabelField("Create New Part Modifier");
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.LabelField("Name", GUILayout.Width(75.0f));
            _createPartModifierId = EditorGUILayout.TextField(GUIContent.none, _createPartModifierId, GUILayout.Width(170.0f));
            if (GUILayout.Button("Create Modifier", GUILayout.Width(120.0f)))
            {
                // Copy the typed name before clearing the field, because the lambda queued below
                // runs later and would otherwise read the emptied field.
                string modifierName     = _createPartModifierId;
                _createPartModifierId   = string.Empty;

                // Dropping keyboard focus lets the text field show the cleared value instead of
                // its in-progress edit text.
                GUI.FocusControl(null);
                // delayCall runs the creation once, after the current inspector update finishes,
                // rather than in the middle of GUI layout.
                EditorApplication.delayCall += () => PartModifierCreator.CreatePartModifier(modifierName);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(20.0f);
            EditorGUILayout.LabelField("Create New Designer Part Category");
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.LabelField("Name", GUILayout.Width(75.0f));
            _createPartCategoryId = EditorGUILayout.TextField(GUIContent.none, _createPartCategoryId, GUILayout.Width(170.0f));
            if (GUILayout.Button("Create Category", GUILayout.Width(120.0f)))
            {
                // Same capture, clear and defer pattern as the modifier button: the local keeps
                // the category name for the delayed call.
                string categoryName     = _createPartCategoryId;
                _createPartCategoryId   = string.Empty;

                GUI.FocusControl(null);
                EditorApplication.delayCall += () => PartUtility.CreatePartCategory(categoryName);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(20.0f);
            EditorGUILayout.LabelField("Create New Part Texture Style");
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.LabelField("Style ID", GUILayout.Width(75.0f));
            _createPartTextureStyleId = EditorGUILayout.TextField(GUIContent.none, _createPartTextureStyleId, GUILayout.Width(170.0f));
            if (GUILayout.Button("Create Style", GUILayout.Width(120.0f)))
            {
                // Same pattern again, keeping the style ID for the delayed CreatePartTextureStyle
                // call.
                string styleName            = _createPartTextureStyleId;
                _createPartTextureStyleId   = string.Empty;

                GUI.FocusControl(null);
                EditorApplication.delayCall += () => PartUtility.CreatePartTextureStyle(styleName); 
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // These sections read popup and clone arrays that RefreshPopupData and
            // RefreshClonePartData only build in editor mod projects, so they are drawn under the
            // same check.
            if (Project.IsEditorModProject)
            {
                GUILayout.Space(20.0f);
                EditorGUILayout.LabelField("Extend Existing Part Style");
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                // Remember the previous selection to detect a change after the popup returns; a
                // new part invalidates both the subpart and style lists, so both are rebuilt and
                // their indexes reset to 0.
                int partIndex = _popupPartIndex;
                EditorGUILayout.LabelField("Part", GUILayout.Width(75.0f));
                _popupPartIndex = EditorGUILayout.Popup(_popupPartIndex, _popupPartDisplayNames, GUILayout.Width(170.0f));
                EditorGUILayout.LabelField(GUIContent.none, GUILayout.Width(120.0f));
                if (_popupPartIndex != partIndex) RefreshPopupData(false, true, true);

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                // Changing only the subpart keeps the part but rebuilds the style list for the
                // newly chosen subpart.
                int subpartIndex = _popupSubpartIndex;
                EditorGUILayout.LabelField("Subpart", GUILayout.Width(75.0f));
                _popupSubpartIndex = EditorGUILayout.Popup(_popupSubpartIndex, _popupSubpartDisplayNames, GUILayout.Width(170.0f));
                EditorGUILayout.LabelField(GUIContent.none, GUILayout.Width(120.0f));
                if (_popupSubpartIndex != subpartIndex) RefreshPopupData(false, false, true);

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                EditorGUILayout.LabelField("Style", GUILayout.Width(75.0f));
                _popupStyleIndex = EditorGUILayout.Popup(_popupStyleIndex, _popupStyleDisplayNames, GUILayout.Width(170.0f));

                // Index 0 is the "--Select Part--" placeholder with an empty id, so the button
                // stays disabled until a real part type is chosen.
                EditorGUI.BeginDisabledGroup(_popupPartIndex == 0);
                if (GUILayout.Button("Create Extension", GUILayout.Width(120.0f)))
                {
                    // The name joins the three shown labels: part "A", a subpart with a blank
                    // display name and index 2 (shown as "2"), and style "S" give "A - 2 - S". The
                    // ids are read into locals now because the indexes are reset right after.
                    string name     = $"{_popupPartDisplayNames[_popupPartIndex]} - {_popupSubpartDisplayNames[_popupSubpartIndex]} - {_popupStyleDisplayNames[_popupStyleIndex]}";
                    string partId   = _popupPartIds[_popupPartIndex];
                    int subpartId   = _popupSubpartIds[_popupSubpartIndex];
                    string styleId  = _popupStyleIds[_popupStyleIndex];

                    EditorApplication.delayCall += () => PartUtility.CreatePartStyleExtension(name, partId, subpartId, styleId);

                    // Back to the placeholder. Because the part index is 0, the following refresh
                    // empties the subpart and style arrays.
                    _popupPartIndex     = 0;
                    _popupSubpartIndex  = 0;
                    _popupStyleIndex    = 0;
                    RefreshPopupData(false, true, true);
                }
                EditorGUI.EndDisabledGroup();

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                GUILayout.Space(20.0f);
                EditorGUILayout.LabelField("Clone Stock Part");
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                EditorGUILayout.LabelField("Stock Part", GUILayout.Width(75.0f));
                // Entries come from _popupClonePartIds, with index 0 as the placeholder.
                _popupClonePartIndex = EditorGUILayout.Popup(_popupClonePartIndex, _popupClonePartDisplayNames, GUILayout.Width(170.0f));
                EditorGUILayout.LabelField(GUIContent.none, GUILayout.Width(120.0f));

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                EditorGUILayout.LabelField("New Part ID", GUILayout.Width(75.0f));
                _clonePartId = EditorGUILayout.TextField(GUIContent.none, _clonePartId, GUILayout.Width(170.0f));

                // Cloning needs both a stock part chosen and a non-blank new part ID.
                EditorGUI.BeginDisabledGroup(_popupClonePartIndex == 0 || string.IsNullOrWhiteSpace(_clonePartId));
                if (GUILayout.Button("Clone Part", GUILayout.Width(120.0f)))
                {
                    (string partTypeId, string partId)   = _popupClonePartIds[_popupClonePartIndex];
                    string newPartId                     = _clonePartId;
                    // The stock XML is looked up now by part type id. It is passed with the chosen
                    // designer part id and the new id to the delayed ClonePart call.
                    XElement xml                         = StockPartData.GetPartXmlByPartTypeId(partTypeId);

                    _clonePartId                        = string.Empty;
                    _popupClonePartIndex                = 0;
                    GUI.FocusControl(null);
                    EditorApplication.delayCall += () => PartUtility.ClonePart(xml, partId, newPartId);
                }
                EditorGUI.EndDisabledGroup();

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }

            GUILayout.Space(20.0f);
            EditorGUILayout.LabelField("Parts");
            // Falls back to an empty list, so nothing is drawn if the prefab list has not been
            // loaded.
            foreach (PartDefinition partDef in _partPrefabs ?? new List<PartDefinition>(0))
            {
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                // The object field is disabled, so each prefab is shown read-only; the Validate
                // and Save buttons beside it act on that one prefab.
                EditorGUI.BeginDisabledGroup(true);
                EditorGUILayout.ObjectField(GUIContent.none, partDef, typeof(PartDefinition), false, GUILayout.Width(230.0f));
                EditorGUI.EndDisabledGroup();
                if (GUILayout.Button("Validate", GUILayout.Width(60.0f))) PartUtility.ValidatePart(partDef);
                if (GUILayout.Button("Save", GUILayout.Width(60.0f))) PartUtility.SavePart(partDef);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
            GUILayout.Space(5.0f);            
        }

		#region Creation Data
		
	    /// <summary>
	    /// Text typed into the four creation fields; each is cleared once its button is used.
	    /// </summary>
	    private string _createPartId;
	    private string _createPartModifierId;
        private string _createPartCategoryId;
        private string _createPartTextureStyleId;
		
		#endregion

		#region Parts

	    /// <summary>
	    /// Prefabs listed under "Parts", filled by RefreshParts from
	    /// PartUtility.GetPartContentPrefabs.
	    /// </summary>
	    private List<PartDefinition> _partPrefabs;

	    #endregion

        #region Clone Part Data

        private string _clonePartId;
        /// <summary>
        /// This one index selects from both _popupClonePartDisplayNames and _popupClonePartIds,
        /// which RefreshClonePartData builds with the same number of entries.
        /// </summary>
        private int _popupClonePartIndex;
        private string[] _popupClonePartDisplayNames;
        /// <summary>
        /// Each entry pairs a stock part type id with one of its designer part ids; entry 0 is
        /// (null, null).
        /// </summary>
        private List<(string partTypeId, string partId)> _popupClonePartIds;

        #endregion


	    #region Extend Part Style Data

	    /// <summary>
	    /// The part arrays carry a leading placeholder (empty id, "--Select Part--"). The subpart
	    /// and style arrays do not, so their index 0 is the first real entry.
	    /// </summary>
	    private int _popupPartIndex;
        private string[] _popupPartDisplayNames;
        private string[] _popupPartIds;

	    private int _popupSubpartIndex;
	    private string[] _popupSubpartDisplayNames;
	    /// <summary>
	    /// Subpart ids are the integer indexes from StockPartData.GetSubparts, passed on as the
	    /// subpart number.
	    /// </summary>
	    private int[] _popupSubpartIds;

	    private int _popupStyleIndex;
	    private string[] _popupStyleDisplayNames;
	    private string[] _popupStyleIds;

        #endregion

        /// <summary>
        /// Called when the inspector is disabled.
        /// </summary>
        protected virtual void OnDisable()
        {
            // Empties the cached prefab list; OnEnable reloads it when the inspector is shown
            // again.
            _partPrefabs.Clear();
        }

	    /// <summary>
		/// Called when the inspector is enabled.
		/// </summary>
        protected virtual void OnEnable()
        {
            // Order: the part list, then the popups from scratch (the parts flag forces subparts
            // and styles too), then the clone list.
            RefreshParts();
            RefreshPopupData(true, true, true);
            RefreshClonePartData();
        }

        /// <summary>
        /// Saves all existing part prefabs.
        /// </summary>
        private static void SaveAllParts()
        {
            PartUtility.SaveAllParts();
        }

		/// <summary>
        /// Validates all existing part prefabs.
        /// </summary>
	    private static void ValidateAllParts()
	    {
            PartUtility.ValidateAllParts();
        }

        /// <summary>
        /// Refreshes the clone part data.
        /// </summary>
        private void RefreshClonePartData()
        {
            // Outside editor mod projects these fields stay unset; the GUI only reads them under
            // the same check.
            if (!Project.IsEditorModProject) return;

            _popupClonePartIndex    = 0;
            _clonePartId            = string.Empty;

            _popupClonePartIds              = new List<(string partTypeId, string partId)>();
            // The sentinel at index 0 matches the "--Select Part--" display name, so popup index 0
            // means nothing is selected.
            _popupClonePartIds.Add((null, null));

            // Adds one entry per designer part of each type. A type "T" with designer parts "p1"
            // and "p2" adds two entries, shown as "T - p1" and "T - p2".
            foreach ((string partTypeId, string displayName, XElement xml) in StockPartData.GetPartTypes())
            {
                foreach (string partId in StockPartData.GetDesignerParts(partTypeId))
                {
                    _popupClonePartIds.Add((partTypeId, partId));
                }
            }

            _popupClonePartDisplayNames = _popupClonePartIds.Select(x =>                                        
            {
                if (x.partTypeId == null) return "--Select Part--";
                return $"{x.partTypeId} - {x.partId}";
            }).ToArray();
        }

	    /// <summary>
	    /// Refreshes the part prefabs.
	    /// </summary>
	    private void RefreshParts()
	    {
            // Called on enable and after a new part is created, so the listed prefabs match the
            // project assets.
            _partPrefabs = PartUtility.GetPartContentPrefabs();
        }

        /// <summary>
        /// Refreshes the popup data.
        /// </summary>
        /// <param name="refreshParts">Indicates if the parts should be refreshed.</param>
        /// <param name="refreshSubparts">Indicates if the subparts should be refreshed.</param>
        /// <param name="refreshStyles">Indicates if the styles should be refreshed.</param>
	    private void RefreshPopupData(bool refreshParts, bool refreshSubparts, bool refreshStyles)
	    {
            if (!Project.IsEditorModProject) return;

	        // The flags cascade: a parts refresh forces subparts and styles, and a subparts
	        // refresh forces styles, since each list depends on the selection above it. Every
	        // rebuilt level resets its own index and the lower ones to 0.
	        if (refreshParts)
	        {
	            List<(string partTypeId, string displayName, XElement xml)> partTypes = StockPartData.GetPartTypes();
	            // Prepend adds the placeholder to both arrays so ids and names stay aligned. For
	            // example, 3 part types give 4 entries, with an empty id at index 0.
	            _popupPartIds           = partTypes.Select(x => x.partTypeId).Prepend(string.Empty).ToArray();
	            // A part type with a blank display name is shown by its part type id.
	            _popupPartDisplayNames  = partTypes.Select(x => string.IsNullOrWhiteSpace(x.displayName) ? x.partTypeId : x.displayName).Prepend("--Select Part--").ToArray();

                _popupPartIndex         = 0;
	            _popupSubpartIndex      = 0;
	            _popupStyleIndex        = 0;

	            refreshSubparts         = true;
                refreshStyles           = true;
	        }

	        if (refreshSubparts)
	        {
	            // With the placeholder selected there is no part type, so the subpart list becomes
	            // empty.
	            if (_popupPartIndex == 0)
	            {
	                _popupSubpartIds = new int[0];
	                _popupSubpartDisplayNames = new string[0];
	            }
	            else
	            {
	                string partTypeId = _popupPartIds[_popupPartIndex];

                    List<(int index, string className, string displayName)> subparts = StockPartData.GetSubparts(partTypeId);
                    _popupSubpartIds = subparts.Select(x => x.index).ToArray();
                    // A subpart with a blank display name is shown by its index number.
                    _popupSubpartDisplayNames = subparts.Select(x => string.IsNullOrWhiteSpace(x.displayName) ? x.index.ToString() : x.displayName).ToArray();
                }

	            _popupSubpartIndex  = 0;
                _popupStyleIndex    = 0;
	            refreshStyles       = true;
	        }

	        if (refreshStyles)
	        {
	            if (_popupPartIndex == 0)
	            {
	                _popupStyleIds = new string[0];
	                _popupStyleDisplayNames = new string[0];
	            }
                else
	            {
	                string partTypeId               = _popupPartIds[_popupPartIndex];
	                // Styles are looked up for the part type and the subpart id at the current
	                // subpart index. If the subpart step above ran, it has already reset that
	                // index to 0.
	                int subpart                     = _popupSubpartIds[_popupSubpartIndex];
                    List<(string styleId, string displayName)> styles = StockPartData.GetPartStyles(partTypeId, subpart);

	                _popupStyleIds          = styles.Select(x => x.styleId).ToArray();
	                // A style with a blank display name is shown by its style id.
	                _popupStyleDisplayNames = styles.Select(x => string.IsNullOrWhiteSpace(x.displayName) ? x.styleId : x.displayName).ToArray();
	            }

	            _popupStyleIndex = 0;
            }   
	    }
	}
}
