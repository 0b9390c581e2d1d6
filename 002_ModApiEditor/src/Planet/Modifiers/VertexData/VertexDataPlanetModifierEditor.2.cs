using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ModApi.Planet.Modifiers.VertexData;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Planet.Modifiers.VertexData
{
    /// <summary>
    /// Applies to every subclass of VertexDataPlanetModifier and yields to any more specific
    /// editor, since it is registered as a fallback.
    /// </summary>
    [CustomEditor(typeof(VertexDataPlanetModifier), true, isFallback = true)]
    public class VertexDataPlanetModifierEditor : UnityEditor.Editor
    {
        #region Private Fields

        private static string[] _modifierTypeNames;

        private static List<Type> _modifierTypes;

        private int _modifierTypeAfterSelectedIndex = 0;
        private int _modifierTypeBeforeSelectedIndex = 0;

        private List<string> _allPassOptionsList;

        private SerializedProperty _name;

        private SerializedProperty _order;

        private SerializedProperty _pass;

        private List<SerializedProperty> _properties;

        private string[] _supportedPassOptions;

        private List<string> _supportedPassOptionsList;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Scans loaded assemblies once per domain load. A modifier type compiled later shows up
        /// only after the next script reload.
        /// </summary>
        static VertexDataPlanetModifierEditor()
        {
            _modifierTypes = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => GetTypes(x))
                .Where(x => typeof(VertexDataPlanetModifier).IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface)
                .OrderBy(x => x.Name)
                .ToList();

            // Slot 0 is a null placeholder, so popup index 0 means "nothing chosen" and the Add
            // button does nothing.
            _modifierTypes.Insert(0, null);

            _modifierTypeNames = _modifierTypes.Select(x => (x != null) ? x.Name : "Select a modifier to add")
                .ToArray();
        }

        #endregion Public Constructors

        #region Public Methods

        public override void OnInspectorGUI()
        {
            VertexDataPlanetModifier target = serializedObject.targetObject as VertexDataPlanetModifier;

            if (target == null)
            {
                return;
            }

            DrawInspectorGUIBegin(target);
            DrawInspectorGUI(target);
            DrawInspectorGUIEnd(target);
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual void DrawAddModifierAfterButton()
        {
            DrawAddModifierButton(ref _modifierTypeAfterSelectedIndex, 1);
        }

        protected virtual void DrawAddModifierBeforeButton()
        {
            DrawAddModifierButton(ref _modifierTypeBeforeSelectedIndex, 0);
        }

        protected virtual void DrawInspectorGUI(VertexDataPlanetModifier target)
        {
            foreach (SerializedProperty property in _properties)
            {
                EditorGUILayout.PropertyField(property, true);
            }
        }

        protected virtual void DrawInspectorGUIBegin(VertexDataPlanetModifier target)
        {
            serializedObject.Update();
            EditorGUILayout.PropertyField(_name);
            EditorGUILayout.PropertyField(_order);

            if (_pass != null)
            {
                if (_supportedPassOptions != null)
                {
                    // Maps the stored enum index to its name so it can be looked up in the
                    // narrower supported list. This assumes OnEnable filled _allPassOptionsList
                    // from the same enum.
                    string currentOption = _allPassOptionsList[_pass.enumValueIndex];
                    int currentSupportedIndex = _supportedPassOptionsList.IndexOf(currentOption);

                    // If the current pass is not supported, the popup shows the first supported
                    // option. Drawing then writes that option back, so the stored pass is silently
                    // coerced.
                    if (currentSupportedIndex == -1)
                    {
                        currentSupportedIndex = 0;
                    }

                    currentSupportedIndex = EditorGUILayout.Popup("Pass", currentSupportedIndex, _supportedPassOptions);

                    // Converts the chosen supported name back into the full enum's index, because
                    // enumValueIndex refers to the full enum and not to the filtered list.
                    _pass.enumValueIndex = _allPassOptionsList.IndexOf(_supportedPassOptions[currentSupportedIndex]);
                }
                else
                {
                    EditorGUILayout.PropertyField(_pass);
                }
            }
            else
            {
                EditorGUILayout.LabelField("Pass", target.Pass.ToString());
            }

            EditorGUILayout.Space();
        }

        protected virtual void DrawInspectorGUIEnd(VertexDataPlanetModifier target)
        {
            EditorGUILayout.Space();
            // Applies edits before the add button runs. The button creates GameObjects directly
            // and does not go through serializedObject.
            serializedObject.ApplyModifiedProperties();
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            DrawAddModifierAfterButton();
        }

        /// <summary>
        /// Collects the properties Unity serializes: non-private fields, plus private ones marked
        /// [SerializeField]. Fields that have no SerializedProperty are skipped.
        /// </summary>
        protected void GetSerializeableProperties(Type type, bool includeBaseClasses,
            List<SerializedProperty> properties)
        {
            const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (FieldInfo field in type.GetFields(bindingFlags))
            {
                // skip non-serialized fields
                if (field.IsPrivate && field.GetCustomAttributes(typeof(SerializeField), false).Length == 0)
                {
                    continue;
                }

                SerializedProperty property = serializedObject.FindProperty(field.Name);

                if (property != null)
                {
                    properties.Add(property);
                }
            }

            if (includeBaseClasses)
            {
                // Stops at VertexDataPlanetModifier, so base fields such as _name and _order,
                // which are drawn separately, are not listed twice.
                if (type.BaseType != null && type.BaseType != typeof(VertexDataPlanetModifier))
                {
                    GetSerializeableProperties(type.BaseType, includeBaseClasses, properties);
                }
            }
        }

        protected virtual void OnEnable()
        {
            _name = serializedObject.FindProperty("_name");
            _order = serializedObject.FindProperty("_order");
            _pass = serializedObject.FindProperty("_pass");
            _properties = new List<SerializedProperty>();

            Type type = serializedObject.targetObject.GetType();

            GetSerializeableProperties(type, true, _properties);

            if (_pass != null)
            {
                // _pass is drawn by DrawInspectorGUIBegin with its own popup, so it is removed
                // here to avoid a duplicate field.
                _properties.RemoveAll(x => x.name == "_pass");
            }

            VertexDataCommonPassPlanetModifier commonPassModifier
                = serializedObject.targetObject as VertexDataCommonPassPlanetModifier;

            if (commonPassModifier != null)
            {
                var supportedPassOptions = commonPassModifier.SupportedPassTypes;
                _supportedPassOptions = supportedPassOptions.Select(x => x.ToString()).ToArray();
                _supportedPassOptionsList = new List<string>(_supportedPassOptions);
                // Reads enum names from _pass. This relies on every
                // VertexDataCommonPassPlanetModifier serializing a "_pass" field; if it does not,
                // _pass is null here and this line throws.
                _allPassOptionsList = new List<string>(_pass.enumNames);
            }
            else
            {
                _supportedPassOptions = null;
                _supportedPassOptionsList = null;
                _allPassOptionsList = null;
            }
        }

        #endregion Protected Methods

        #region Private Methods

        private static Type[] GetTypes(Assembly assembly)
        {
            string assemblyName = assembly.FullName;

            // Assemblies whose names start with these prefixes are skipped so the scan stays short
            // and never tries to load their types.
            if (assemblyName.StartsWith("UnityEngine") || assemblyName.StartsWith("UnityEditor") ||
                assemblyName.StartsWith("Unity.") || assemblyName.StartsWith("Boo.") ||
                assemblyName.StartsWith("UnityScript") || assemblyName.StartsWith("System") ||
                assemblyName.StartsWith("mscorlib") || assemblyName.StartsWith("Microsoft.") ||
                assemblyName.StartsWith("Mono.") || assemblyName.StartsWith("Dorteria.ModTools") ||
                assemblyName.StartsWith("GalaxyCSharp") || assemblyName.StartsWith("nunit.") ||
                assemblyName.StartsWith("SyntaxTree") || assemblyName.StartsWith("ExCSS.") ||
                assemblyName.StartsWith("DOTween") || assemblyName.StartsWith("Mystery ") ||
                assemblyName.StartsWith("ShaderForge") || assemblyName.StartsWith("Rewired_") ||
                assemblyName.StartsWith("Sirenix"))
            {
                return new Type[0];
            }

            // GetTypes can throw when some types fail to load. The assembly is then logged and
            // treated as having no types, and the scan moves on.
            try
            {
                return assembly.GetTypes();
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Failed to get types for: {0}{1}{2}",
                    assembly.FullName, Environment.NewLine, e.ToString());
                return new Type[0];
            }
        }

        private void DrawAddModifierButton(ref int selectedIndex, int siblingIndexOffset)
        {
            EditorGUILayout.BeginHorizontal();

            {
                selectedIndex = EditorGUILayout.Popup(selectedIndex, _modifierTypeNames,
                                                     GUILayout.ExpandWidth(true));

                // Offset 0 puts the new modifier just before this one and offset 1 just after it,
                // as siblings under the same parent.
                if (GUILayout.Button("Add Modifier", GUILayout.Width(60.0f)) && _modifierTypes[selectedIndex] != null)
                {
                    Transform modifierTransform = ((VertexDataPlanetModifier) target).transform;

                    Type modifierType = _modifierTypes[selectedIndex];
                    Component addedModifier =
                        new GameObject(modifierType.Name).AddComponent(modifierType);

                    if (typeof(VertexDataCommonPassPlanetModifier).IsAssignableFrom(modifierType))
                    {
                        // Copies this modifier's pass into the private _pass field by reflection,
                        // so a newly added common-pass modifier starts on the same pass.
                        FieldInfo fieldInfo =
                            typeof(VertexDataCommonPassPlanetModifier).GetField("_pass",
                                                                                BindingFlags.Instance |
                                                                                BindingFlags.NonPublic);
                        fieldInfo.SetValue(addedModifier,
                                           ((VertexDataPlanetModifier) target).Pass);
                    }

                    // false keeps the local transform values rather than the world position of the
                    // freshly created object.
                    addedModifier.transform.SetParent(modifierTransform.parent, false);
                    addedModifier.transform.SetSiblingIndex(modifierTransform.GetSiblingIndex() + siblingIndexOffset);
                }
            }

            EditorGUILayout.EndHorizontal();
        }

        #endregion Private Methods
    }
}
