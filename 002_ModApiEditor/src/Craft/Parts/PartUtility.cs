using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ModApi.Craft.Parts;
using ModApi.Craft.Parts.Editor;
using ModApi.Craft.Parts.Styles.Editor;
using UnityEditor;
using UnityEditor.Experimental.SceneManagement;
using UnityEngine;
namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Editor-only helpers for part prefabs. A part prefab's root holds a PartDefinition and child
    /// objects named PartType, DesignerParts, PartStyles, Prefab and AttachPoints, which are
    /// matched by exact name.
    /// </summary>
    public static class PartUtility
    {
        #region Public Properties

        /// <summary>
        /// Gets the prefab directory for new part content prefabs.
        /// </summary>
        public static string PartContentDirectory
        {
            get
            {
                return "Assets/Content/Craft/Parts/";
            }
        }

        /// <summary>
        /// Gets the resource directory for new part prefabs and XML.
        /// </summary>
        public static string PartResourceDirectory
        {
            get
            {
                return "Assets/Resources/Craft/Parts/";
            }
        }

        #endregion

        #region Fields

        // Child game object names on the part prefab
        private const string AttachPointsGameObjectName = "AttachPoints";
        private const string DesignerPartsGameObjectName = "DesignerParts";
        private const string PartStylesGameObjectName = "PartStyles";
        private const string PartTypeGameObjectName = "PartType";
        private const string PrefabGameObjectName = "Prefab";
        private static Dictionary<Type, Type> _partModifierEditorScriptTypes;

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new attach point to the part.
        /// </summary>
        /// <param name="part">The part</param>
        /// <returns>The game object containing the attach point component.</returns>
        public static AttachPointEditorScript AddAttachPoint(PartDefinition part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            // The container is created on first use. Numbering follows the container's current
            // child count, so with 2 existing points the new one is "AttachPoint3". Names can
            // repeat if earlier children were deleted.
            Transform gameObjectAttachPoints = part.transform.Find(AttachPointsGameObjectName);
            if (gameObjectAttachPoints == null)
            {
                gameObjectAttachPoints = new GameObject(AttachPointsGameObjectName).transform;
                GameObjectUtility.SetParentAndAlign(gameObjectAttachPoints.gameObject, part.gameObject);
            }

            GameObject gameObjectAttach = new GameObject(string.Format("AttachPoint{0}", (gameObjectAttachPoints.childCount + 1)));
            GameObjectUtility.SetParentAndAlign(gameObjectAttach, gameObjectAttachPoints.gameObject);
            return gameObjectAttach.AddComponent<AttachPointEditorScript>();
        }

        /// <summary>
        /// Adds a new designer part to the part.
        /// </summary>
        /// <param name="part">The part.</param>
        /// <returns>The game object containing the designer part component.</returns>
        public static GameObject AddDesignerPart(PartDefinition part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            // Designer parts must be instances of the same prefab as PartType, or ValidatePart
            // reports an error. That is why the new one is cloned from PartType's source asset.
            Transform gameObjectDesignerParts = part.transform.Find(DesignerPartsGameObjectName);
            if (gameObjectDesignerParts == null)
            {
                gameObjectDesignerParts = new GameObject(DesignerPartsGameObjectName).transform;
                GameObjectUtility.SetParentAndAlign(gameObjectDesignerParts.gameObject, part.gameObject);
            }

            // Locate the 'PartType' child object
            Transform partType = part.transform.Find(PartTypeGameObjectName);
            if (partType == null)
            {
                throw new InvalidOperationException("Unable to find the 'PartType' game object.");
            }

            // Locate the 'PartType' prefab to replicate a designer part from.
            if (!PrefabUtility.IsAnyPrefabInstanceRoot(partType.gameObject))
            {
                throw new InvalidOperationException("The 'PartType' game object is not a prefab instance root");
            }

            string partTypePrefab = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(partType);
            if (string.IsNullOrWhiteSpace(partTypePrefab))
            {
                throw new InvalidOperationException("Unable to find the prefab path for the 'PartType' prefab instance.");
            }

            GameObject dpPrefab = AssetDatabase.LoadAssetAtPath<GameObject>(partTypePrefab);
            if (dpPrefab == null)
            {
                throw new InvalidOperationException("Unable to load the prefab asset at path: " + partTypePrefab);
            }

            GameObject result = (GameObject)PrefabUtility.InstantiatePrefab(dpPrefab, gameObjectDesignerParts);
            // The child count is read after instantiation, so it already includes the new object.
            // With 1 existing designer part, the new one is "DesignerPart2".
            result.name = string.Format("DesignerPart{0}", gameObjectDesignerParts.childCount);
            return result;
        }

        /// <summary>
        /// Adds a new modifier to the part type.
        /// </summary>
        /// <typeparam name="T">The type of modifier.</typeparam>
        /// <param name="part">The part.</param>
        /// <returns>The part modifier component.</returns>
        public static T AddModifier<T>(PartDefinition part) where T : PartModifierEditorScript
        {
            return (T)AddModifier(part, typeof(T));
        }

        /// <summary>
        /// Adds a new modifier to the part type.
        /// </summary>
        /// <param name="part">The part.</param>
        /// <param name="type">The type of modifier.</param>
        /// <returns>The part modifier component.</returns>
        public static PartModifierEditorScript AddModifier(PartDefinition part, Type type)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Locate the 'PartType' child object
            Transform partType = part.transform.Find(PartTypeGameObjectName);
            if (partType == null)
            {
                throw new InvalidOperationException("Unable to find the 'PartType' game object.");
            }

            // Only editor script types are added. Data or runtime modifier types, and any other
            // type, throw with the same message.
            if (typeof(PartModifierEditorScript).IsAssignableFrom(type))
            {
                return (PartModifierEditorScript)partType.gameObject.AddComponent(type);
            }

            if (typeof(PartModifierData).IsAssignableFrom(type))
            {
                throw new Exception("Modifier type is expected to inherit from '" + typeof(PartModifierEditorScript<>).FullName + "'.");
            }

            if (typeof(PartModifierScript).IsAssignableFrom(type))
            {
                throw new Exception("Modifier type is expected to inherit from '" + typeof(PartModifierEditorScript<>).FullName + "'.");
            }

            throw new Exception("Modifier type is expected to inherit from '" + typeof(PartModifierEditorScript<>).FullName + "'.");
        }

        /// <summary>
        /// Clones a part, naming it a new id.
        /// </summary>
        /// <param name="partXml">The XML of the part to clone</param>
        /// <param name="designerPartName">The name of the designer part to clone, if desired.</param>
        /// <param name="newId">The id of the new part.</param>
        public static void ClonePart(XElement partXml, string designerPartName, string newId)
        {
            // Create a copy of the XML, so that we don't mutate the source XML when changing the ID.
            partXml = new XElement(partXml);

            // Load up the part type and part styles XML.
            var partTypeXml = partXml.Element(PartTypeGameObjectName);
            if (partTypeXml == null)
            {
                Debug.LogError("Unable to clone part. The part type XML could not be found.");
                return;
            }

            var partStylesXml = partXml.Element(PartStylesGameObjectName);
            if (partStylesXml == null)
            {
                Debug.LogError("Unable to clone part. The part styles XML could not be found.");
                return;
            }

            // Load up the designer part XML.
            var dpXml =
                partXml.Elements(DesignerPartsGameObjectName).Elements("DesignerPart")
                    .FirstOrDefault(x => designerPartName != null && (string)x.Attribute("name") == designerPartName);

            // Create the new part ID prefab.
            string newPartPath = CreatePart(newId);
            GameObject newPart = PrefabUtility.LoadPrefabContents(newPartPath);

            bool saveChange = false;

            try
            {
                // Find the Part Definition
                var newPartDefinition = newPart.GetComponent<PartDefinition>();
                if (newPartDefinition == null)
                {
                    Debug.LogError("Unable to clone part. The part definition could not be found.");
                    return;
                }

                // Get the necessary replication data. Loads the existing designer parts.
                var partData = GetSavePartData(newPartDefinition, newPartPath);
                if (partData == null)
                {
                    Debug.LogError("Unable to clone part. Invalid part data.");
                    return;
                }

                // Change the part type XML ID
                partTypeXml.SetAttributeValue("id", partData.PartType.Data.Id);

                // Setup the PartType behaviors
                partData.PartType.Data = new PartType(partTypeXml);

                // Setup the DesignerPart behaviors
                if (dpXml != null)
                {
                    partData.DesignerPartDefault.Data = new DesignerPart(dpXml);

                }

                // Replicate attach points.
                foreach (GameObject ap in partData.AttachPoints.Select(x => x.gameObject))
                {
                    UnityEngine.Object.DestroyImmediate(ap);
                }
                foreach (var ap in partTypeXml.Elements(AttachPointsGameObjectName).Elements("AttachPoint"))
                {
                    AttachPointEditorScript script = new GameObject("AttachPoint").AddComponent<AttachPointEditorScript>();
                    script.Data = new AttachPoint(0, ap);
                    script.name = script.Data.Name;
                    script.transform.SetParent(partData.GameObjectAttachPoints.transform, false);
                    script.transform.localPosition = script.Data.Position;
                    script.transform.localRotation = Quaternion.Euler(script.Data.Rotation);
                }

                // Make sure the core modifiers can be auto-discovered.
                PartModifierData.Register(Project.MainAssembly);
                PartModifierData.Register(typeof(ModApi.Game).Assembly);

                // Remove the default modifiers from the part type and designer part.
                // We want to use the cloned modifiers, not the default ones from the new, blank part.
                foreach (PartModifierEditorScript component in partData.PartModifiers)
                {
                    UnityEngine.Object.DestroyImmediate(component);
                }

                // Determine the modifiers of the designer part XML, if any.
                // We'll use this to see if there are any old modifiers that are no longer available and should
                // be removed from the cloned part.
                List<XElement> stockPartModifiers = (dpXml == null) ? null
                    : dpXml.Element("Assembly")?
                            .Element("Parts")?
                            .Element("Part")?.Elements().ToList();

                if (stockPartModifiers == null)
                {
                    stockPartModifiers = new List<XElement>(0);
                }

                // Get part modifier data from the part type XML, and the designer part XML if available.
                var modifiers = new List<PartModifierData>();
                foreach (XElement modifierXml in partTypeXml.Elements("Modifiers").Elements())
                {
                    // Each matched designer modifier is removed from the pool. Two part type
                    // modifiers with the same element name therefore pair with two different
                    // designer elements, and leftovers are handled afterwards.
                    var designerPartModifierXml = stockPartModifiers.FirstOrDefault(x => x.Name.LocalName == modifierXml.Name.LocalName);

                    // If we couldn't find a designer part modifier, skip this modifier to not persist old modifiers
                    // that have since been deleted.
                    if (dpXml != null && designerPartModifierXml == null)
                    {
                        continue;
                    }

                    if (designerPartModifierXml != null)
                    {
                        stockPartModifiers.Remove(designerPartModifierXml);
                    }

                    modifiers.Add(PartModifierData.CreateForEditor(modifierXml, designerPartModifierXml));
                }

                // Handle instances of designer part modifiers without a part type modifier.
                foreach (XElement modifierXml in stockPartModifiers)
                {
                    modifiers.Add(PartModifierData.CreateForEditor(null, modifierXml));
                }

                // Instantiate the part modifiers to the part.
                foreach (PartModifierData modifier in modifiers)
                {
                    // Locate the part modifier script type
                    Type partModifierScriptType = GetPartModifierEditorScriptType(modifier.GetType());
                    if (partModifierScriptType == null)
                    {
                        Debug.LogError("Unable to find part modifier editor script for part modifier of type '" + modifier.GetType().FullName + "'.");
                        continue;
                    }

                    PartModifierEditorScript newEditorScript = (PartModifierEditorScript)partData.GameObjectPartType.AddComponent(partModifierScriptType);
                    newEditorScript.SetPartModifier(modifier);
                }

                partData.PartStyles.Load(partData.PartType.Data, partXml.Element(PartStylesGameObjectName));

                // Add the component to reference the location of the new part prefab asset location at runtime.
                partData.GameObjectPrefab.AddComponent<PartDefinitionPrefabReference>().PrefabPath = partData.PartType.Data.PrefabPath;

                // Apply all the component changes to the Part Type object
                PrefabUtility.ApplyPrefabInstance(partData.GameObjectPartType, InteractionMode.AutomatedAction);

                bool success;
                PrefabUtility.SaveAsPrefabAsset(newPart, newPartPath, out success);
                if (!success)
                {
                    throw new Exception("An error occurred saving the part prefab at path: " + newPartPath);
                }

                saveChange = true;
            }
            finally
            {
                if (newPart != null)
                {
                    PrefabUtility.UnloadPrefabContents(newPart);
                }
            }

            // The new prefab is opened only after a successful save and after the contents are
            // unloaded.
            if (saveChange)
            {
                GameObject prefabObject = AssetDatabase.LoadAssetAtPath<GameObject>(newPartPath);
                if (prefabObject != null)
                {
                    AssetDatabase.OpenAsset(prefabObject);
                }
            }
        }

        /// <summary>
        /// Creates a new prefab for a part.
        /// </summary>
        /// <param name="partId">The ID of the new part.</param>
        /// <returns>The asset path of the created part prefab asset.</returns>
        public static string CreatePart(string partId)
        {
            Debug.Log("Creating part with ID '" + partId + "'");

            if (string.IsNullOrWhiteSpace(partId))
            {
                throw new Exception("A part ID is required to create a new part.");
            }

            // A part is made of two prefabs: the outer part, and a PartType prefab that is
            // instanced both as the PartType child and as each designer part. Both paths must be
            // free, or the method throws before anything is created.
            string prefabPath = Path.Combine(PartContentDirectory, "Prefabs", partId + ".prefab");
            string partTypePrefabPath = Path.Combine(PartContentDirectory, "Prefabs", "PartTypes", partId + ".prefab");

            if (File.Exists(prefabPath))
            {
                throw new Exception("Unable to create part '" + partId + "' because a prefab already exists at path: " + prefabPath);
            }
            if (File.Exists(partTypePrefabPath))
            {
                throw new Exception("Unable to create part '" + partId + "' because a part type prefab already exists at path: " + partTypePrefabPath);
            }

            // Path.Combine does not create folders, and SaveAsPrefabAsset needs the directory to
            // exist.
            if (!new FileInfo(prefabPath).Directory.Exists)
            {
                new FileInfo(prefabPath).Directory.Create();
            }
            if (!new FileInfo(partTypePrefabPath).Directory.Exists)
            {
                new FileInfo(partTypePrefabPath).Directory.Create();
            }

            // Create the part type prefab
            var partTypeGameObject = new GameObject(partId);

            PartType.CreateEditorScript(partTypeGameObject, partId);
            DesignerPart.CreateEditorScript(partTypeGameObject, partId);
            partTypeGameObject.AddComponent<ModApi.Craft.Parts.Modifiers.EditorScripts.ConfigEditorScript>();

            GameObject newPartTypePrefab;

            bool prefabSuccess;
            // The part type prefab must be saved first. The part prefab below instantiates it
            // twice, so the PartType child and the "Default" designer part share one prefab.
            // ValidatePart requires exactly that.
            newPartTypePrefab = PrefabUtility.SaveAsPrefabAsset(partTypeGameObject, partTypePrefabPath, out prefabSuccess);
            if (!prefabSuccess)
            {
                throw new Exception("An error occurred creating the part type prefab at path: " + partTypePrefabPath);
            }
            UnityEngine.Object.DestroyImmediate(partTypeGameObject);
            partTypeGameObject = null;

            // Instantiate the part prefab
            var partGameObject = new GameObject(partId);
            GameObject goDesignerParts = new GameObject(DesignerPartsGameObjectName);
            GameObject goPartStyles = new GameObject(PartStylesGameObjectName);
            GameObject goPrefab = new GameObject(PrefabGameObjectName);
            GameObject goAttachPoints = new GameObject(AttachPointsGameObjectName);
            GameObject goAttachPoint = new GameObject("AttachPoint1");

            UnityEngine.Object designerPartType = PrefabUtility.InstantiatePrefab(newPartTypePrefab, partGameObject.transform);
            UnityEngine.Object designerPart = PrefabUtility.InstantiatePrefab(newPartTypePrefab, goDesignerParts.transform);

            // The final parent is set without keeping world position, so children sit at the
            // root's origin.
            goDesignerParts.transform.SetParent(partGameObject.transform, false);
            goPartStyles.transform.SetParent(partGameObject.transform, false);
            goPrefab.transform.SetParent(partGameObject.transform, false);
            goAttachPoints.transform.SetParent(partGameObject.transform, false);
            goAttachPoint.transform.SetParent(goAttachPoints.transform, false);

            designerPartType.name = PartTypeGameObjectName;
            designerPart.name = "Default";

            var defaultStyleSet = PartStyleSetDefinition.Create(new GameObject("Default"));
            defaultStyleSet.transform.SetParent(goPartStyles.transform, false);
            defaultStyleSet.Styles.Add(PartStyleDefinition.Create("Default", "Default"));

            var partStyles = goPartStyles.AddComponent<PartDefinitionStyles>();

            // The part starts with one subpart using the "Default" style set. An empty list would
            // leave the part with no styles.
            partStyles.StyleSubparts.Add(new PartDefinitionSubpart(String.Empty, "Part", defaultStyleSet));

            partGameObject.AddComponent<PartDefinition>();
            goAttachPoint.AddComponent<AttachPointEditorScript>();

            // The part must be saved as a prefab before the temporary scene object is destroyed.
            // The prefab instances inside it keep their link to the part type prefab.
            PrefabUtility.SaveAsPrefabAsset(partGameObject, prefabPath, out prefabSuccess);
            if (!prefabSuccess)
            {
                throw new Exception("An error occurred creating the part prefab at path: " + prefabPath);
            }
            UnityEngine.Object.DestroyImmediate(partGameObject);

            Debug.Log("Part '" + partId + "' created at " + prefabPath);

            return prefabPath;
        }

        /// <summary>
        /// Creates a new part category asset.
        /// </summary>
        /// <param name="id">The Id of the category.</param>
        public static DesignerPartCategory CreatePartCategory(string id)
        {
            var category = CreateScriptableObject<DesignerPartCategory>("Assets/Content/Craft/Parts/Categories/", id);
            var so = new UnityEditor.SerializedObject(category);
            so.FindProperty("_id").stringValue = category.name;
            so.FindProperty("_displayName").stringValue = category.name;
            so.ApplyModifiedProperties();
            return category;
        }

        /// <summary>
        /// Creates an aggregated detail texture for the specified image paths.
        /// </summary>
        /// <param name="textureName">The name of the texture.</param>
        /// <param name="redChannelTexturePath">The texture path of the red detail map image.</param>
        /// <param name="blueChannelTexturePath">The texture path of the blue detail map image.</param>
        /// <param name="greenChannelTexturePath">The texture path of the green detail map image.</param>
        /// <param name="alphaChannelTexturePath">The texture path of the alpha detail map image.</param>
        /// <returns>The project relative asset path of the created texture.</returns>
        public static string CreatePartDetailTexture(string textureName, string redChannelTexturePath, string blueChannelTexturePath, string greenChannelTexturePath, string alphaChannelTexturePath)
        {
            // Every input texture must be exactly 1024x1024, or CopyDetailTextureData throws.
            // Pixels are copied index for index with no resampling.
            const int width = 1024;
            const int height = 1024;
            var pixels = new Color[width * height];
            // Each input is read as grayscale, since sourceChannel is null. Its value goes into
            // one target channel. Note that the blue input fills channel 1 (G) and the green input
            // fills channel 2 (B).
            CopyDetailTextureData(redChannelTexturePath, null, pixels, 0, 0.5019608f /* Assume hi color channel texture does not specify a color for the detail map red channel */, width, height);
            CopyDetailTextureData(blueChannelTexturePath, null, pixels, 1, 0.5019608f /* Assume hi color channel texture does not specify a color for the detail map blue channel */, width, height);
            CopyDetailTextureData(greenChannelTexturePath, null, pixels, 2, 0.5019608f /* Assume hi color channel texture does not specify a color for the detail map green channel */, width, height);
            CopyDetailTextureData(alphaChannelTexturePath, null, pixels, 3, 1.0f /* Assume alpha detail accent texture defaults to fully visible */, width, height);

            // The texture is created once every input has been read, so a refused input leaves
            // none behind.
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, 0, true);
            texture.SetPixels(pixels);

            byte[] bytes = texture.EncodeToPNG();

            // Editor mod projects write under Content. Other projects write under Resources. The
            // target folder is not created here, so it must already exist.
            string directory = Project.IsEditorModProject ? "Assets/Content/Craft/Parts/Textures/Detail/" : "Assets/Resources/Craft/Parts/Textures/Detail/";
            string detailTextureResourcePath = Path.Combine(directory, textureName + ".png");
            File.WriteAllBytes(detailTextureResourcePath, bytes);

            // The refresh imports the PNG written directly to disk, so it becomes an asset.
            AssetDatabase.Refresh();
            UnityEngine.Object.DestroyImmediate(texture);
            return detailTextureResourcePath;
        }

        /// <summary>
        /// Creates a new style extension.
        /// </summary>
        /// <param name="name">The name of the style extension.</param>
        /// <param name="partId">The ID of the part the extension applies to.</param>
        /// <param name="subpartIndex">The index of the subpart the extension applies to.</param>
        /// <param name="styleId">The style ID of the style the extension applies to.</param>
        /// <returns></returns>
        public static PartStyleExtension CreatePartStyleExtension(string name, string partId, int subpartIndex, string styleId)
        {
            PartStyleExtension result = CreateScriptableObject<PartStyleExtension>("Assets/Content/Craft/Parts/Styles/", name);
            var so = new UnityEditor.SerializedObject(result);
            so.FindProperty("_partId").stringValue = partId;
            so.FindProperty("_subpartIndex").intValue = subpartIndex;
            so.FindProperty("_styleId").stringValue = styleId;
            so.ApplyModifiedProperties();
            return result;
        }

        /// <summary>
        /// Creates a new part tecture style asset.
        /// </summary>
        /// <param name="id">The Id of the style.</param>
        public static PartTextureStyleDefinition CreatePartTextureStyle(string id)
        {
            PartTextureStyleDefinition style = CreateScriptableObject<PartTextureStyleDefinition>("Assets/Content/Craft/Parts/Textures/Styles/", id);
            var so = new UnityEditor.SerializedObject(style);
            so.FindProperty("_id").stringValue = style.name;
            so.FindProperty("_displayName").stringValue = style.name;
            so.ApplyModifiedProperties();
            return style;
        }

        /// <summary>
        /// Creates a new scriptable object asset.
        /// </summary>
        /// <param name="directory">The asset directory.</param>
        /// <param name="assetName">The name of the scriptable object asset file to create.</param>
        /// <returns>The created instance of the scriptable object.</returns>
        public static T CreateScriptableObject<T>(string directory, string assetName) where T : ScriptableObject
        {
            if (string.IsNullOrWhiteSpace(directory))
            {
                throw new ArgumentException("Directory not specified");
            }

            if (string.IsNullOrWhiteSpace(assetName))
            {
                throw new ArgumentException("Asset name not specified");
            }

            // Ensure directory ends with directory separator.
            string assetDirectory = (directory[directory.Length - 1] == '/') ? directory : directory + "/";
            string assetPath = assetDirectory + assetName + ".asset";

            // Create the asset directory if it doesn't already exist.
            FileInfo info = new FileInfo(assetPath);
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }

            // Find a unique asset filename for the path by appending a numeric qualifier.
            int assetNumber = 0;
            // Numbers are tried until a free name is found, for example "Style.asset", then
            // "Style1.asset", then "Style2.asset".
            while (info.Exists)
            {
                assetPath = string.Format("{0}{1}{2}.asset", assetDirectory, assetName, ++assetNumber);
                info = new FileInfo(assetPath);
            }

            // Create a new scriptable object instance, save it to the asset path, and select it in the editor.
            var asset = ScriptableObject.CreateInstance<T>();
            AssetDatabase.CreateAsset(asset, assetPath);
            Selection.activeObject = asset;
            return asset;
        }

        /// <summary>
        /// Gets the list of designer part category assets.
        /// </summary>
        /// <returns>A list of designer part category assets.</returns>
        public static List<DesignerPartCategory> GetDesignerPartCategories()
        {
            // FindAssets search folders must not end in '/', so it is trimmed.
            string[] guids = AssetDatabase.FindAssets("t:" + typeof(DesignerPartCategory).Name, new string[] { "Assets/Content/Craft/Parts/Categories/".TrimEnd('/') });
            return guids.Select(x => AssetDatabase.LoadAssetAtPath<DesignerPartCategory>(AssetDatabase.GUIDToAssetPath(x))).ToList();
        }

        /// <summary>
        /// Gets all part content prefabs.
        /// </summary>
        /// <returns>A list with all part content prefab root objects.</returns>
        public static List<PartDefinition> GetPartContentPrefabs()
        {
            var prefabs = new List<PartDefinition>();
            string contentDirectory = Path.Combine(PartContentDirectory, "Prefabs");
            if (Directory.Exists(contentDirectory))
            {
                // Only the top Prefabs folder is searched. The PartTypes subfolder is not
                // included.
                foreach (string path in Directory.GetFiles(contentDirectory, "*.prefab"))
                {
                    GameObject prefab = AssetDatabase.LoadAssetAtPath<GameObject>(path);
                    if (prefab == null)
                    {
                        Debug.LogError("Unable to load prefab at path: " + path);
                        continue;
                    }

                    PartDefinition prefabData = prefab.GetComponent<PartDefinition>();
                    if (prefabData != null)
                    {
                        prefabs.Add(prefabData);
                    }
                }
            }

            return prefabs;
        }

        /// <summary>
        /// Gets the editor side part modifier script type for the saved part modifier type.
        /// </summary>
        /// <param name="partModifierType">The saved part modifier type.</param>
        /// <returns>The editor side part modifier script type for the part modifier.</returns>
        /// <remarks>
        /// The editor script type is matched by the type of its public 'Data' field.
        /// </remarks>
        public static Type GetPartModifierEditorScriptType(Type partModifierType)
        {
            // Find all the part modifier types defined by the project
            if (_partModifierEditorScriptTypes == null)
            {
                _partModifierEditorScriptTypes = new Dictionary<Type, Type>();

                var assemblyTypes = Dorteria.ModTools.Editor.ProjectAssemblies.GetTypes<PartModifierEditorScript>(false);

                // When running as an editor mod project, also search for types defined in the main assembly and the 'ModApi.dll' assembly
                // since they aren't defined as types within the project dll.
                if (Project.IsEditorModProject)
                {
                    Assembly[] defaultAssemblies = new Assembly[] { Project.MainAssembly, typeof(ModApi.Game).Assembly };
                    foreach (Assembly defaultAssembly in defaultAssemblies)
                    {
                        foreach (Type type in defaultAssembly.GetTypes())
                        {
                            if (!type.IsAbstract && typeof(PartModifierEditorScript).IsAssignableFrom(type))
                            {
                                assemblyTypes.Add(type);
                            }
                        }
                    }
                }

                foreach (Type type in assemblyTypes)
                {
                    // An editor script is keyed by its public Data field type. Two scripts with
                    // the same Data type make Add throw. Scripts without a Data field are ignored.
                    FieldInfo dataField = type.GetField("Data", BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                    if (dataField != null)
                    {
                        _partModifierEditorScriptTypes.Add(dataField.FieldType, type);
                    }
                }
            }

            // Returns null when no editor script handles the type.
            _partModifierEditorScriptTypes.TryGetValue(partModifierType, out Type result);

            return result;
        }

        /// <summary>
        /// Gets the list of part style extension assets.
        /// </summary>
        /// <returns>A list of part style extension assets.</returns>
        public static List<PartStyleExtension> GetPartStyleExtensions()
        {
            string[] guids = AssetDatabase.FindAssets("t:" + typeof(PartStyleExtension).Name, new string[] { "Assets/Content/Craft/Parts/Styles/".TrimEnd('/') });
            return guids.Select(x => AssetDatabase.LoadAssetAtPath<PartStyleExtension>(AssetDatabase.GUIDToAssetPath(x))).ToList();
        }

        /// <summary>
        /// Gets the list of part texture style definition assets.
        /// </summary>
        /// <returns>A list of part texture style definition assets.</returns>
        public static List<PartTextureStyleDefinition> GetPartTextureStyleDefinitions()
        {
            string[] guids = AssetDatabase.FindAssets("t:" + typeof(PartTextureStyleDefinition).Name, new string[] { "Assets/Content/Craft/Parts/Textures/Styles/".TrimEnd('/') });
            return guids.Select(x => AssetDatabase.LoadAssetAtPath<PartTextureStyleDefinition>(AssetDatabase.GUIDToAssetPath(x))).ToList();
        }

        /// <summary>
        /// Saves the prefab content and converts it to XML files for all part prefabs.
        /// </summary>
        public static void SaveAllParts()
        {
            Debug.Log("Saving all parts...");
            try
            {
                foreach (PartDefinition part in GetPartContentPrefabs())
                {
                    SavePart(part);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Debug.Log("Saving of all parts is complete.");
        }

        /// <summary>
        /// Saves the prefab content and converts it to XML files for the specified part prefab.
        /// </summary>
        /// <param name="part">The part.</param>
        public static void SavePart(PartDefinition part)
        {
            Debug.Log("Saving Part: " + part.name, part);

            try
            {
                using (PartPrefabLoader partPrefab = new PartPrefabLoader(part, true))
                {
                    SavePartData partData = GetSavePartData(partPrefab.Prefab, partPrefab.PrefabPath);
                    if (!ValidatePart(partData))
                    {
                        return;
                    }

                    // Pending PartType overrides are applied to the shared part type prefab, then
                    // the data is gathered again so it reflects the applied state.
                    if (PrefabUtility.HasPrefabInstanceAnyOverrides(partData.GameObjectPartType, false))
                    {
                        // Save pending changes to instance, and refetch
                        PrefabUtility.ApplyPrefabInstance(partData.GameObjectPartType, InteractionMode.AutomatedAction);
                        partData = GetSavePartData(partPrefab.Prefab, partPrefab.PrefabPath);
                    }
                    else
                    {
                        string path = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(partData.GameObjectPartType);
                        if (!string.IsNullOrEmpty(path))
                        {
                            AssetDatabase.ForceReserializeAssets(new[] { path }, ForceReserializeAssetsOptions.ReserializeAssetsAndMetadata);
                        }
                    }

                    SavePart(partData);
                }
            }
            finally
            {
                Debug.Log("Save Complete for Part: " + part.name, part);
            }
        }

        /// <summary>
        /// Validates all parts, without saving any changes to the part or reserializing.
        /// </summary>
        public static void ValidateAllParts()
        {
            Debug.Log("Validating all parts...");
            try
            {
                foreach (PartDefinition part in GetPartContentPrefabs())
                {
                    ValidatePart(part);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Debug.Log("Validation of all parts is complete.");
        }

        /// <summary>
        /// Validates the specified part, without saving any changes to the part or reserializing.
        /// </summary>
        /// <param name="part">The part definition to validate.</param>
        public static void ValidatePart(PartDefinition part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            Debug.Log("Validating Part: " + part.name, part);

            try
            {
                using (PartPrefabLoader partPrefab = new PartPrefabLoader(part, false))
                {
                    // Validation loads contents without saving, so overrides on prefab instances
                    // are not applied.
                    ValidatePart(GetSavePartData(partPrefab.Prefab, partPrefab.PrefabPath));
                }
            }
            finally
            {
                Debug.Log("Validation Complete for Part: " + part.name, part);
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Copys the specified source channel of a detail texture to a pixel array with an optional fall back value.
        /// </summary>
        /// <param name="sourceTexturePath">The path of the detail texture source channel.</param>
        /// <param name="sourceChannel">The channel to copy. If null, assume grayscale.</param>
        /// <param name="target">The target pixel array.</param>
        /// <param name="targetChannel">The target pixel target channel.</param>
        /// <param name="defaultValue">The default value to use for the target channel.</param>
        /// <param name="width">The required width of the source texture.</param>
        /// <param name="height">The required height of the source texture.</param>
        /// <exception cref="System.Exception"></exception>
        private static void CopyDetailTextureData(string sourceTexturePath, int? sourceChannel, Color[] target, int targetChannel, float defaultValue, int width, int height)
        {
            // An empty path fills the whole channel with defaultValue. Otherwise the image's size
            // must match width and height exactly.
            if (!string.IsNullOrWhiteSpace(sourceTexturePath))
            {
                byte[] sourceBytes = File.ReadAllBytes(sourceTexturePath);
                Texture2D sourceTexture = new Texture2D(width, height, TextureFormat.RGBA32, 0, true);
                try
                {
                    // LoadImage replaces the texture's size with that of the image, which is why
                    // the size check comes afterwards.
                    sourceTexture.LoadImage(sourceBytes, false);
                    if (sourceTexture.width != width || sourceTexture.height != height)
                    {
                        throw new Exception(string.Format("Input texture did not have the correct width or height ({0} x {1}).", width, height));
                    }

                    Color[] sourcePixels = sourceTexture.GetPixels();
                    if (sourceChannel != null)
                    {
                        int channel = sourceChannel.Value;
                        for (int index = 0; index < target.Length; ++index)
                        {
                            target[index][targetChannel] = sourcePixels[index][channel];
                        }
                    }
                    else
                    {
                        for (int index = 0; index < target.Length; ++index)
                        {
                            target[index][targetChannel] = sourcePixels[index].grayscale;
                        }
                    }
                }
                finally
                {
                    // Temporary textures are always destroyed, including when the size check
                    // throws.
                    UnityEngine.Object.DestroyImmediate(sourceTexture);
                    sourceTexture = null;
                }
            }
            else
            {
                for (int index = 0; index < target.Length; ++index)
                {
                    target[index][targetChannel] = defaultValue;
                }
            }
        }

        /// <summary>
        /// Gets the save part data for the specified part definition and prefab path.
        /// </summary>
        /// <param name="partDefinition">The part definition.</param>
        /// <param name="prefabPath">The path of the prefab asset, if the prefab asset is saved.</param>
        /// <returns>A <see cref="SavePartData"/> class.</returns>
        private static SavePartData GetSavePartData(PartDefinition partDefinition, string prefabPath)
        {
            var data = new SavePartData();
            bool result = true;

            data.PrefabPath = prefabPath;
            data.GameObjectRoot = partDefinition.gameObject;

            // Find all the key child game objects
            foreach (Transform child in partDefinition.transform)
            {
                switch (child.name)
                {
                    case PartTypeGameObjectName:
                        if (data.GameObjectPartType == null)
                        {
                            data.GameObjectPartType = child.gameObject;
                        }
                        break;
                    case DesignerPartsGameObjectName:
                        if (data.GameObjectDesignerParts == null)
                        {
                            data.GameObjectDesignerParts = child.gameObject;
                        }
                        break;
                    case PartStylesGameObjectName:
                        if (data.GameObjectPartStyles == null)
                        {
                            data.GameObjectPartStyles = child.gameObject;
                        }
                        break;
                    case PrefabGameObjectName:
                        if (data.GameObjectPrefab == null)
                        {
                            data.GameObjectPrefab = child.gameObject;
                        }
                        break;
                    case AttachPointsGameObjectName:
                        if (data.GameObjectAttachPoints == null)
                        {
                            data.GameObjectAttachPoints = child.gameObject;
                        }
                        break;
                }
            }

            // Validate we found the necessary objects
            if (data.GameObjectPartType == null)
            {
                result = false;
                Debug.LogError("Unable to find the 'PartType' game object.");
            }
            else
            {
                // Validate we have the part type editor script
                PartTypeEditorScript partType = data.GameObjectPartType.GetComponent<PartTypeEditorScript>();
                if (partType == null)
                {
                    result = false;
                    Debug.LogError("Unable to find the 'PartTypeEditorScript' component on game object '" + data.GameObjectPartType.name + "'.");
                }
                else
                {
                    data.PartType = partType;

                    // Find the part type modifiers
                    PartModifierEditorScript[] partTypeModifiers = data.GameObjectPartType.GetComponents<PartModifierEditorScript>();
                    foreach (PartModifierEditorScript modifier in partTypeModifiers)
                    {
                        data.PartModifiers.Add(modifier);
                    }
                }

                // Validate we have the designer part default script
                DesignerPartEditorScript designerPartDefault = data.GameObjectPartType.GetComponent<DesignerPartEditorScript>();
                if (designerPartDefault == null)
                {
                    result = false;
                    Debug.LogError("Unable to find the 'DesignerPartEditorScript' component on game object '" + data.GameObjectPartType.name + "'.");
                }
                else
                {
                    data.DesignerPartDefault = designerPartDefault;
                }
            }

            if (data.GameObjectDesignerParts == null)
            {
                result = false;
                Debug.LogError("Unable to find the 'DesignerParts' game object.");
            }
            else
            {
                // Validate we have the designer part editor scripts
                foreach (Transform designerPartTransform in data.GameObjectDesignerParts.transform)
                {
                    DesignerPartEditorScript designerPart = designerPartTransform.GetComponent<DesignerPartEditorScript>();
                    if (designerPart == null)
                    {
                        result = false;
                        Debug.LogError("Unable to find the 'DesignerPartEditorScript' component on designer part game object '" + designerPartTransform.name + "'.");
                    }
                    else
                    {
                        DesignerPartSavePartData designerPartData = new DesignerPartSavePartData()
                        {
                            GameObject = designerPartTransform.gameObject,
                            DesignerPart = designerPart
                        };

                        // Find components for special behaviors of the part designer
                        PartModifierEditorScript[] partModifiers = designerPartTransform.GetComponents<PartModifierEditorScript>();
                        foreach (PartModifierEditorScript modifier in partModifiers)
                        {
                            designerPartData.PartModifiers.Add(modifier);
                        }

                        if (designerPartData != null)
                        {
                            data.DesignerParts.Add(designerPartData);
                        }
                    }
                }
            }

            if (data.GameObjectPartStyles == null)
            {
                result = false;
                Debug.LogError("Unable to find the 'PartStyles' game object.");
            }
            else
            {
                data.PartStyles = data.GameObjectPartStyles.GetComponent<PartDefinitionStyles>();
                if (data.PartStyles == null)
                {
                    result = false;
                    Debug.LogError("Unable to find the '" + typeof(PartDefinitionStyles).FullName + "' script on the 'PartStyles' game object.");
                }
            }

            if (data.GameObjectPrefab == null)
            {
                result = false;
                Debug.LogError("Unable to find the 'Prefab' game object.");
            }

            if (data.GameObjectAttachPoints == null)
            {
                result = false;
                Debug.LogError("Unable to find the 'AttachPoints' game object.");
            }
            else
            {
                AttachPointEditorScript[] attachPoints = data.GameObjectAttachPoints.GetComponentsInChildren<AttachPointEditorScript>();
                foreach (AttachPointEditorScript attachPoint in attachPoints)
                {
                    data.AttachPoints.Add(attachPoint);
                }
            }

            // All problems are logged before returning. Any missing piece makes the result null,
            // and callers treat null as invalid.
            return result ? data : null;
        }

        /// <summary>
        /// Saves the prefab content and converts it to XML files for the specified part modifier state data.
        /// </summary>
        /// <param name="data">The part modifier state data to save.</param>
        /// <param name="prefabContent">The part prefab content.</param>
        /// <param name="prefabPath">The path of the part prefab.</param>
        /// <param name="xmlPath">The path of the part type definition XML.</param>
        private static void SavePart(SavePartData data, GameObject prefabContent, string prefabPath, string xmlPath)
        {
            string partId = data.PartType.Data.Id;
            string prefabAssetPath = prefabPath;

            if (prefabContent != null)
            {
                // Update the prefab path to be a project relative resources path, unless the project is an editor mod.
                if (!string.IsNullOrEmpty(prefabPath) && !Project.IsEditorModProject && prefabPath.StartsWith("Assets/Resources/", StringComparison.OrdinalIgnoreCase))
                {
                    prefabPath = prefabPath.Substring("Assets/Resources/".Length);
                }
            }

            // Ensure the output directory exists.
            if (string.IsNullOrEmpty(xmlPath))
            {
                throw new Exception(string.Format("Could not save part '{0}'. The XML path was not specified.", partId));
            }
            var outputDirectory = new FileInfo(xmlPath).Directory;
            if (!outputDirectory.Exists)
            {
                outputDirectory.Create();
            }

            // Part type modifier XML is built in component order. Designer part modifiers are
            // paired with it by index further down.
            var partModifierXml = data.PartModifiers.Select(x => x.GetPartModifier().GenerateCompleteXml()).ToList();
            var attachPointsXml = data.AttachPoints.Select(x => x.Data.GenerateXml(x.gameObject, prefabContent)).ToList();
            var partTypeStylesXml = data.PartStyles.GeneratePartTypeStylesXml();
            var partTypeXml = data.PartType.Data.GeneratePartTypeXml(prefabPath, partTypeStylesXml, partModifierXml, attachPointsXml);

            var partDesignerPartsRoot = new XElement(DesignerPartsGameObjectName);
            foreach (var designerPart in data.DesignerParts)
            {
                List<XElement> designerPartModifierXml = new List<XElement>();
                // Designer part modifiers are matched to part type modifiers by position only.
                // Reordering the components on either object pairs the wrong modifiers, and that
                // only produces a warning. Extra designer modifiers beyond the part type's count
                // are written as complete XML.
                for (int i = 0; i < designerPart.PartModifiers.Count; ++i)
                {
                    // Validate the part modifier types match, since we'll assume the index is indicative of the scenario where a designer part modifier has overwritten a part type modfier.
                    PartModifierData modifier = designerPart.PartModifiers[i].GetPartModifier();
                    if (partModifierXml.Count > i)
                    {
                        XElement partModifier = modifier.GenerateDesignerPartModfierXml(partModifierXml[i]);
                        designerPartModifierXml.Add(partModifier);
                        if (partModifier.Name.LocalName != partModifierXml[i].Name.LocalName)
                        {
                            Debug.LogWarning("The name of the designer part modifier '" + partModifier.Name.LocalName + "' does not match "
                                + string.Format("the name of the part type modifier '{0}' at index '{1}'. ", partModifierXml[i].Name.LocalName, i)
                                + "Part modifier's order should not differ between the part type modifiers and the designer part modifiers.");
                        }
                    }
                    else
                    {
                        designerPartModifierXml.Add(modifier.GenerateCompleteXml());
                    }
                }

                partDesignerPartsRoot.Add(designerPart.DesignerPart.Data.GenerateDesignerPartXml(partId, designerPartModifierXml));
            }

            XElement partStylesXml = data.PartStyles.GeneratePartStylesXml();

            var partXmlDoc = new XDocument(
                new XElement("Part",
                    new XAttribute("name", data.PartType.Data.Name),
                    partTypeXml,
                    partDesignerPartsRoot,
                    partStylesXml
                )
            );

            // The XML is written before the prefab is stripped. If the strip-and-save step throws,
            // the XML on disk has already been replaced.
            partXmlDoc.Save(xmlPath);

            // If the prefab asset path was specified, update the prefab to excluded certain game objects.
            if (prefabContent != null)
            {
                bool modifiedPrefab = false;

                // Remove all the game objects that should be excluded from the prefab asset
                foreach (var excludeFromPrefab in prefabContent.GetComponentsInChildren<PartDefinitionExcludeFromPrefab>(true))
                {
                    modifiedPrefab = true;
                    UnityEngine.Object.DestroyImmediate(excludeFromPrefab.gameObject, true);
                }

                if (prefabContent.GetComponentsInChildren<PartModifierScript>(true).Length > 0)
                {
                    // Generate a warning if the user decided to add behaviors to the prefab asset, since then the behavior will exist unconditionally on the component.
                    Debug.LogWarning("Part modifier scripts should not typically be added to an exported part. If possible, try adding part modifiers to the part type object, which in turn should add the behaviors to the part when the modifier is initialized.");
                }

                // The prefab is re-saved only when something was removed. This avoids touching an
                // unchanged asset.
                if (modifiedPrefab)
                {
                    // Save the changed prefab
                    PrefabUtility.SaveAsPrefabAsset(prefabContent, prefabAssetPath, out bool success);
                    if (!success)
                    {
                        throw new Exception("Could not save the final part prefab resource for part '" + partId + "'.");
                    }
                }
            }
        }

        /// <summary>
        /// Saves the prefab content and converts it to XML files for the specified part modifier state data.
        /// </summary>
        /// <param name="data">The part modifier state data to save.</param>
        private static void SavePart(SavePartData data)
        {
            // The root is written back before the XML is generated. Inside a prefab stage it is
            // saved through the stage. Outside a stage it must be the only root in its scene,
            // because SaveAsPrefabAsset writes the whole object to PrefabPath.
            PrefabStage stage = PrefabStageUtility.GetPrefabStage(data.GameObjectRoot);
            // A stage whose contents root is some other object means this part is nested inside
            // another prefab. Saving it here would write the wrong asset, so the call throws.
            if (stage != null)
            {
                if (stage.prefabContentsRoot == data.GameObjectRoot)
                {
                    PrefabUtilityExt.SavePrefabStage(data.GameObjectRoot);
                }
                else
                {
                    throw new Exception("The root game object of the part is not the root object of a prefab.");
                }
            }
            else if (!string.IsNullOrWhiteSpace(data.PrefabPath)
                && data.GameObjectRoot.transform.parent == null
                && data.GameObjectRoot.scene.GetRootGameObjects().Length == 1)
            {
                PrefabUtility.SaveAsPrefabAsset(data.GameObjectRoot, data.PrefabPath);
            }
            else
            {
                throw new Exception("The root game object of the part is not the root object of a prefab.");
            }

            string partId = data.PartType.Data.Id;

            // Determine the default prefab path
            string prefabPath = Path.Combine(PartResourceDirectory, string.Format("Prefabs/{0}.prefab", partId));
            string xmlPath = Path.Combine(PartResourceDirectory, string.Format("Definitions/{0}.xml", partId));

            // Check if the part is a stock part wrapper
            PartDefinitionPrefabReference prefabReference = data.GameObjectPrefab.GetComponent<PartDefinitionPrefabReference>();
            bool prefabReferenceFound = prefabReference != null;

            // If this is a stock part override, the prefab path is already specified and we don't need to save a prefab, since
            // the PartType.Data.PrefabPath will be set to the referenced prefab of the stock part.
            if (prefabReferenceFound)
            {
                prefabPath = prefabReference.PrefabPath;
            }
            else
            {
                // Save the prefab as a new prefab asset.
                FileInfo prefabPathInfo = new FileInfo(prefabPath);
                if (!prefabPathInfo.Directory.Exists)
                {
                    prefabPathInfo.Directory.Create();
                }

                PrefabUtility.SaveAsPrefabAsset(data.GameObjectPrefab, prefabPath, out bool success);
                if (!success)
                {
                    throw new Exception("Could not save the part prefab resource for part '" + partId + "'.");
                }
            }

            // Open the prefab asset for editing
            GameObject prefabContent = (prefabReferenceFound) ? null : PrefabUtility.LoadPrefabContents(prefabPath);
            try
            {
                SavePart(data, prefabContent, prefabPath, xmlPath);
            }
            finally
            {
                // Close the prefab asset
                if (!prefabReferenceFound)
                {
                    PrefabUtility.UnloadPrefabContents(prefabContent);
                }
            }

            // Refresh the asset database so that the changes to the prefab asset are reflected before we attempt to load the TextAsset.
            AssetDatabase.Refresh();

            // Editor mod projects list each part XML in ModData. A TextAsset already in the list
            // is not added a second time, so saving the same part repeatedly is idempotent.
            if (Project.IsEditorModProject)
            {
                // If this is an editor mod project, update the ModData asset with the new part XMl TextAsset.
                TextAsset textAsset = AssetDatabase.LoadAssetAtPath<TextAsset>(xmlPath);
                if (textAsset == null)
                {
                    throw new Exception("Unable to load the TextAsset of the saved part XML: " + xmlPath);
                }

                ModData modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                if (modData != null)
                {
                    bool modDataAssetModified = false;
                    if (!modData.Parts.Contains(textAsset))
                    {
                        modData.Parts.Add(textAsset);
                        modDataAssetModified = true;
                    }

                    if (modDataAssetModified)
                    {
                        EditorUtility.SetDirty(modData);
                        AssetDatabase.SaveAssets();

                        Dorteria.ModTools.Editor.ModBuilderWindowBase<ModData>.RepaintWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Validates the specified save part data.
        /// </summary>
        /// <param name="data">The save tpart data.</param>
        private static bool ValidatePart(SavePartData data)
        {
            bool result = true;

            // Validate the state data:
            //  Has a valid root game object
            //  Has a designer part editor script defined for each designer part
            //  Has a part type editor script defined
            //  Has a part type modifiers without null entries

            if (data == null)
            {
                Debug.LogError("Failed to find the required part data.");
                return false;
            }

            if (data.GameObjectRoot == null
                || data.GameObjectPartType == null
                || data.GameObjectPrefab == null
                || data.GameObjectPartStyles == null
                || data.GameObjectDesignerParts == null
                || data.GameObjectAttachPoints == null
                || data.PartType == null
                || data.DesignerPartDefault == null
                || data.PartModifiers == null
                || data.DesignerParts == null
                || data.AttachPoints == null)
            {
                Debug.LogError("Some of the required part data is missing.");
                return false;
            }

            // This is the same root rule that SavePart(SavePartData) enforces: either the prefab
            // stage root, or the sole scene root that has a prefab path.
            if (!PrefabUtilityExt.IsPrefabStageRoot(data.GameObjectRoot) &&
                !(!string.IsNullOrWhiteSpace(data.PrefabPath)
                && data.GameObjectRoot.transform.parent == null
                && data.GameObjectRoot.scene.GetRootGameObjects().Length == 1))
            {
                Debug.LogError("The root game object is not the root object of a prefab asset.", data.GameObjectRoot);
                result = false;
            }

            if (!PrefabUtility.IsAnyPrefabInstanceRoot(data.GameObjectPartType))
            {
                Debug.LogError("The part type game object is not part of a prefab instance root.", data.GameObjectPartType);
                result = false;
            }
            else if (PrefabUtility.HasPrefabInstanceAnyOverrides(data.GameObjectPartType, false))
            {
                Debug.LogWarning("The part type prefab instance has pending changes (overrides) that haven't been applied to the prefab. These will be automatically applied.", data.GameObjectPartType);
            }

            result &= data.PartType.Validate();
            foreach (PartModifierEditorScript modifier in data.PartModifiers)
            {
                result &= modifier.Validate();
            }

            // Rotating attach points that ignore surfaces don't count. At most one other may allow
            // rotation.
            int allowRotationCount = 0;
            foreach (AttachPointEditorScript attachPoint in data.AttachPoints)
            {
                result &= attachPoint.Validate();
                if (attachPoint.Data.AllowRotation && !attachPoint.Data.IgnoreSurfaces)
                {
                    ++allowRotationCount;
                }
                // The check assumes AttachPoints and Prefab share a transform frame. A point's
                // local position must match its position relative to Prefab within 0.001.
                Vector3 position = data.GameObjectPrefab.transform.InverseTransformPoint(attachPoint.transform.position);
                if (!Utilities.CompareVector3s(attachPoint.transform.localPosition, position, 0.001f))
                {
                    Debug.LogError("The part has an incorrectly positioned attach point. An attach point's local position should equal it's position relative to the part's origin " + attachPoint.transform.localPosition.ToString("F6") + " != " + position.ToString("F6"), attachPoint);
                    result = false;
                }
            }
            if (allowRotationCount > 1)
            {
                Debug.LogErrorFormat("The part has more than one attach point that allows rotation.", data.GameObjectAttachPoints);
                result = false;
            }

            if (data.DesignerParts.Count == 0)
            {
                Debug.LogError("No designer part game object could not be found.", data.GameObjectDesignerParts);
                result = false;
            }
            else
            {
                string partTypePrefab = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(data.GameObjectPartType);
                foreach (DesignerPartSavePartData designerPart in data.DesignerParts)
                {
                    if (!PrefabUtility.IsAnyPrefabInstanceRoot(designerPart.GameObject))
                    {
                        Debug.LogError("The desginer part game object is not part of a prefab instance root.", designerPart.GameObject);
                        result = false;
                    }
                    else
                    {
                        string designerPartPrefab = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(designerPart.GameObject);
                        // Every designer part must be an instance of PartType's prefab asset. The
                        // comparison is skipped when that path is unknown.
                        if (partTypePrefab != null && partTypePrefab != designerPartPrefab)
                        {
                            Debug.LogError("The desginer part game object is not an instance of the same prefab as the part type game object. "
                                + Environment.NewLine + "PartType: " + partTypePrefab + " " + Environment.NewLine + "DesignerPart: " + designerPartPrefab, designerPart.GameObject);
                            result = false;
                        }
                    }

                    result &= designerPart.DesignerPart.Validate();

                    foreach (PartModifierEditorScript modifier in designerPart.PartModifiers)
                    {
                        result &= modifier.Validate();
                    }
                }
            }

            if (data.PartStyles != null)
            {
                var subparts = data.PartStyles.StyleSubparts;
                if (subparts.Any(x => x.Styles == null))
                {
                    Debug.LogWarning("One or more subparts are not linked to a part style set.", data.PartStyles);
                }

                // Confirm subparts are properly configured.
                if (subparts.Select(x => x.XmlName).Distinct().Count() != subparts.Count)
                {
                    result = false;
                    Debug.LogError("Two or more subparts have duplicate XML names.", data.PartStyles);
                }
                if (subparts.Count > SubpartType.MaxCountPerPart)
                {
                    result = false;
                    Debug.LogError(string.Format("Too many subparts. Only {0} per part type are currently supported.", SubpartType.MaxCountPerPart));
                }

                // Confirm the style IDs of each subpart are properly configured.
                foreach (var subpart in data.PartStyles.StyleSubparts)
                {
                    var styleSet = subpart.Styles;
                    if (styleSet == null)
                    {
                        continue;
                    }

                    if (styleSet.Styles.Select(x => x.Id).Distinct().Count() != styleSet.Styles.Count)
                    {
                        result = false;
                        Debug.LogError("Two or more styles have duplicate IDs for subpart '" + subpart.XmlName + "'.", subpart.Styles);
                    }

                    foreach (var style in styleSet.Styles)
                    {
                        if (string.IsNullOrEmpty(style.Id))
                        {
                            result = false;
                            Debug.LogError("Subpart '" + subpart.XmlName + "' has a style with no ID specified", subpart.Styles);
                        }
                    }
                }
            }

            PartDefinitionPrefabReference prefabReference = data.GameObjectPrefab.GetComponent<PartDefinitionPrefabReference>();
            if (prefabReference != null)
            {
                if (string.IsNullOrWhiteSpace(prefabReference.PrefabPath))
                {
                    result = false;
                    Debug.LogError("The prefab reference script does not specify the path to a stock part prefab.", prefabReference);
                }
            }
            else
            {
                // This is a full part that should have a part collider defined
                UnityEngine.Renderer[] renderers = data.GameObjectPrefab.GetComponentsInChildren<UnityEngine.Renderer>(true);
                PartColliderScript[] colliders = data.GameObjectPrefab.GetComponentsInChildren<PartColliderScript>(true);
                int primaryColliderCount = colliders.Where(x => x.IsPrimary).Count();

                if (colliders.Length == 0)
                {
                    // Only generate a warning if this part has any renderers attached to it.
                    if (renderers.Length > 0)
                    {
                        Debug.LogWarning("No collider scripts could be found for the part. Add a '" + typeof(PartColliderScript).Name + "' to the game object with the main collider for the part and mark it as the 'Primary Collider'.", data.GameObjectPrefab);
                    }
                }
                else if (primaryColliderCount <= 0)
                {
                    Debug.LogWarning("No primary colliders could be found for the part. The primary part collider can be specified with a '" + typeof(PartColliderScript).Name + "' component.", data.GameObjectPrefab);
                }
                else if (primaryColliderCount > 1)
                {
                    Debug.LogWarning("More than 1 primary collider was found for the part.", data.GameObjectPrefab);
                }
            }

            return result;
        }

        /// <summary>
        /// Data about a designer part to be saved.
        /// </summary>
        private class DesignerPartSavePartData
        {
            public DesignerPartSavePartData()
            {
                PartModifiers = new List<PartModifierEditorScript>();
            }

            /// <summary>
            /// Gets or sets the designer part editor script.
            /// </summary>
            /// <value>
            /// The designer part editor script.
            /// </value>
            public DesignerPartEditorScript DesignerPart { get; set; }

            /// <summary>
            /// Gets or sets the game object containing the designer part editor script.
            /// </summary>
            /// <value>
            /// The game object.
            /// </value>
            public GameObject GameObject { get; set; }

            /// <summary>
            /// Gets or sets the part modifiers for the designer part.
            /// </summary>
            /// <value>
            /// The part modifiers.
            /// </value>
            public List<PartModifierEditorScript> PartModifiers { get; set; }
        }

        /// <summary>
        /// Helper class to load a part prefab contents, if needed.
        /// </summary>
        private class PartPrefabLoader : IDisposable
        {
            /// <summary>
            /// Wraps three cases. A part open in a prefab stage is used directly. A scene instance
            /// or prefab asset has its contents loaded, and they are unloaded on Dispose.
            /// </summary>
            public PartPrefabLoader(PartDefinition partDefinition, bool applyPendingOverrides)
            {
                PrefabStage stage = PrefabStageUtility.GetPrefabStage(partDefinition.gameObject);
                if (stage != null)
                {
                    if (stage.prefabContentsRoot == partDefinition.gameObject)
                    {
                        Prefab = partDefinition;
                        PrefabPath = stage.prefabAssetPath;
                        UnloadOnDispose = false;
                    }
                    else
                    {
                        throw new System.Exception("The part definition is not the root part of the prefab asset.");
                    }
                }
                else
                {
                    // Attempt to load the prefab from the prefab asset
                    string partDefinitionPrefabPath = null;

                    if (PrefabUtility.IsAnyPrefabInstanceRoot(partDefinition.gameObject))
                    {
                        partDefinitionPrefabPath = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(partDefinition.gameObject);

                        if (applyPendingOverrides)
                        {
                            // Overrides are applied before loading the asset, so the loaded
                            // contents include the instance's edits.
                            PrefabUtility.ApplyPrefabInstance(partDefinition.gameObject, UnityEditor.InteractionMode.AutomatedAction);
                        }
                    }
                    else if (PrefabUtility.IsPartOfPrefabAsset(partDefinition.gameObject))
                    {
                        partDefinitionPrefabPath = AssetDatabase.GetAssetPath(partDefinition.gameObject);
                    }
                    else
                    {
                        throw new Exception("Unable to load the part prefab. The part definition appears to not be a prefab root or prefab instance root.");
                    }

                    GameObject prefabContents = PrefabUtility.LoadPrefabContents(partDefinitionPrefabPath);
                    PartDefinition partDefinitionFromPrefab = prefabContents.GetComponent<PartDefinition>();
                    if (partDefinitionFromPrefab == null)
                    {
                        // Contents loaded here are unloaded before throwing, because Dispose won't
                        // run when the constructor fails.
                        PrefabUtility.UnloadPrefabContents(prefabContents);
                        throw new Exception("Unable to load the part prefab. The root object of the prefab does not contain a part definition component.");
                    }

                    Prefab = partDefinitionFromPrefab;
                    PrefabPath = partDefinitionPrefabPath;
                    UnloadOnDispose = true;
                }
            }

            public PartDefinition Prefab { get; private set; }

            public string PrefabPath { get; private set; }

            protected bool UnloadOnDispose { get; private set; }

            public void Dispose()
            {
                if (UnloadOnDispose && Prefab != null)
                {
                    PrefabUtility.UnloadPrefabContents(Prefab.gameObject);
                }
            }
        }

        /// <summary>
        /// Data about a part to be saved.
        /// </summary>
        private class SavePartData
        {
            public SavePartData()
            {
                PartModifiers = new List<PartModifierEditorScript>();
                DesignerParts = new List<DesignerPartSavePartData>();
                AttachPoints = new List<AttachPointEditorScript>();
            }

            /// <summary>
            /// Gets or sets the attach points.
            /// </summary>
            /// <value>The attach points.</value>
            public List<AttachPointEditorScript> AttachPoints { get; set; }

            /// <summary>
            /// Gets or sets the default designer part editor script.
            /// </summary>
            /// <value>
            /// The default designer part editor script.
            /// </value>
            public DesignerPartEditorScript DesignerPartDefault { get; set; }

            /// <summary>
            /// Gets or sets the designer parts.
            /// </summary>
            /// <value>
            /// The designer parts.
            /// </value>
            public List<DesignerPartSavePartData> DesignerParts { get; set; }

            /// <summary>
            /// Gets or sets the attach points game object.
            /// </summary>
            /// <value>The attach points game object.</value>
            public GameObject GameObjectAttachPoints { get; set; }

            /// <summary>
            /// Gets or sets the designer parts game object.
            /// </summary>
            /// <value>
            /// The designer parts game object.
            /// </value>
            public GameObject GameObjectDesignerParts { get; set; }

            /// <summary>
            /// Gets or sets the part styles game object.
            /// </summary>
            /// <value>
            /// The part styles game object.
            /// </value>
            public GameObject GameObjectPartStyles { get; set; }

            /// <summary>
            /// Gets or sets the part type game object.
            /// </summary>
            /// <value>
            /// The part type game object.
            /// </value>
            public GameObject GameObjectPartType { get; set; }

            /// <summary>
            /// Gets or sets the prefab game object.
            /// </summary>
            /// <value>
            /// The prefab game object.
            /// </value>
            public GameObject GameObjectPrefab { get; set; }

            /// <summary>
            /// Gets or sets the root game object.
            /// </summary>
            /// <value>
            /// The root game object.
            /// </value>
            public GameObject GameObjectRoot { get; set; }

            /// <summary>
            /// Gets or sets the part modifiers.
            /// </summary>
            /// <value>
            /// The part modifiers.
            /// </value>
            public List<PartModifierEditorScript> PartModifiers { get; set; }

            /// <summary>
            /// Gets or sets the part styles.
            /// </summary>
            /// <value>The part styles.</value>
            public PartDefinitionStyles PartStyles { get; set; }

            /// <summary>
            /// Gets or sets the part type editor script.
            /// </summary>
            /// <value>
            /// The part type editor script.
            /// </value>
            public PartTypeEditorScript PartType { get; set; }

            /// <summary>
            /// Gets or sets the path of the prefab asset.
            /// </summary>
            /// <value>
            /// The path of the prefab asset.
            /// </value>
            public string PrefabPath { get; set; }
        }

        #endregion
    }
}
