using ModApi.Planet.Modifiers;
using ModApi.Planet.Modifiers.VertexData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Planet.Modifiers.VertexData
{
    /// <summary>
    /// Custom editor for any <see cref="VertexDataPlanetModifier"/>. This editor allows you to add modifiers to the
    /// object.
    /// </summary>
    [CustomEditor(typeof(VertexDataPlanetModifier), true, isFallback = true)]
    public class VertexDataPlanetModifierEditor : UnityEditor.Editor
    {
        /// <summary>
        /// Names of all <see cref="VertexDataPlanetModifier"/> types.
        /// </summary>
        private static string[] _modifierTypeNames;

        /// <summary>
        /// All loaded <see cref="VertexDataPlanetModifier"/> types.
        /// </summary>
        private static List<Type> _modifierTypes;

        /// <summary>
        /// The names of all pass types.
        /// </summary>
        private List<string> _allPassOptionsList;

        /// <summary>
        /// The name property.
        /// </summary>
        private SerializedProperty _name;

        /// <summary>
        /// The order property.
        /// </summary>
        private SerializedProperty _order;

        /// <summary>
        /// The pass property.
        /// </summary>
        private SerializedProperty _pass;

        /// <summary>
        /// The serializable properties of the target.
        /// </summary>
        private List<SerializedProperty> _properties;

        /// <summary>
        /// The names of the pass types supported by the target.
        /// </summary>
        private string[] _supportedPassOptions;

        /// <summary>
        /// The names of the pass types supported by the target, as a list.
        /// </summary>
        private List<string> _supportedPassOptionsList;

        /// <summary>
        /// Selected index in <see cref="_modifierTypeNames"/> for adding a modifier after this one.
        /// </summary>
        private int _modifierTypeAfterSelectedIndex = 0;

        /// <summary>
        /// Selected index in <see cref="_modifierTypeNames"/> for adding a modifier before this one.
        /// </summary>
        private int _modifierTypeBeforeSelectedIndex = 0;

        /// <summary>
        /// Static constructor for <see cref="VertexDataPlanetModifierEditor"/>.
        /// </summary>
        static VertexDataPlanetModifierEditor()
        {
            // Find all loaded, non-abstract types, that derive from 'VertexDataPlanetModifier'
            _modifierTypes = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => GetTypes(x))
                .Where(x => typeof(VertexDataPlanetModifier).IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface)
                .OrderBy(x => x.Name)
                .ToList();

            // Add a null type for the fist option in the popup.
            _modifierTypes.Insert(0, null);

            // Build an array of all the type names for easier GUI rendering.
            _modifierTypeNames = _modifierTypes
                .Select(x => x != null ? x.Name : "Select a modifier to add")
                .ToArray();
        }

        /// <summary>
        /// Draws the custom inspector editor.
        /// </summary>
        public override void OnInspectorGUI()
        {
            // Nothing is drawn when the inspected object isn't a VertexDataPlanetModifier.
            VertexDataPlanetModifier target = this.serializedObject.targetObject as VertexDataPlanetModifier;
            if (target == null)
                return;

            // The order matters. Begin calls serializedObject.Update before any field is drawn,
            // and End applies the modified properties, so overrides of DrawInspectorGUI run
            // between the two and their edits are saved.
            this.DrawInspectorGUIBegin(target);
            this.DrawInspectorGUI(target);
            this.DrawInspectorGUIEnd(target);
        }

        /// <summary>
        /// Draws control that allows you to add a planet modifier after this one.
        /// </summary>
        protected virtual void DrawAddModifierAfterButton()
        {
            // Offset 1 puts the new modifier directly after this one among its siblings.
            this.DrawAddModifierButton(ref _modifierTypeAfterSelectedIndex, 1);
        }

        /// <summary>
        /// Draws control that allows you to add a planet modifier before this one.
        /// </summary>
        protected virtual void DrawAddModifierBeforeButton()
        {
            // Offset 0 gives the new modifier this one's current index, which pushes this modifier
            // down one slot.
            this.DrawAddModifierButton(ref _modifierTypeBeforeSelectedIndex, 0);
        }

        /// <summary>
        /// Draws GUI in the inspector for a <see cref="VertexDataPlanetModifier"/>.
        /// </summary>
        /// <param name="target">Target of the editor.</param>
        protected virtual void DrawInspectorGUI(VertexDataPlanetModifier target)
        {
            foreach (SerializedProperty property in _properties)
            {
                EditorGUILayout.PropertyField(property, true);
            }
        }

        /// <summary>
        /// Draws the start of the inspector GUI.
        /// </summary>
        /// <param name="target">Target of the editor.</param>
        protected virtual void DrawInspectorGUIBegin(VertexDataPlanetModifier target)
        {
            this.serializedObject.Update();
            EditorGUILayout.PropertyField(_name);
            EditorGUILayout.PropertyField(_order);

            if (_pass != null)
            {
                if (_supportedPassOptions != null)
                {
                    // enumValueIndex is a position in enumNames, not the enum value. It is turned
                    // into a name so it can be looked up in the supported list.
                    // _allPassOptionsList is only set when _supportedPassOptions is set.
                    string currentPassName = _allPassOptionsList[_pass.enumValueIndex];
                    int supportedPassIndex = _supportedPassOptionsList.IndexOf(currentPassName);
                    if (supportedPassIndex == -1)
                    {
                        supportedPassIndex = 0;
                    }
                    supportedPassIndex = EditorGUILayout.Popup("Pass", supportedPassIndex, _supportedPassOptions);
                    // Maps the position in the supported list back to a position in the full enum
                    // name list.
                    _pass.enumValueIndex = _allPassOptionsList.IndexOf(_supportedPassOptions[supportedPassIndex]);
                }
                else
                {
                    EditorGUILayout.PropertyField(_pass);
                }
            }
            else
            {
                // Targets with no serialized _pass show the pass as read-only text.
                EditorGUILayout.LabelField("Pass", target.Pass.ToString());
            }

            EditorGUILayout.Space();
        }

        /// <summary>
        /// Draws the end of the inspector GUI.
        /// </summary>
        /// <param name="target">Target of the editor.</param>
        protected virtual void DrawInspectorGUIEnd(VertexDataPlanetModifier target)
        {
            EditorGUILayout.Space();
            // Applied before the add-modifier controls, which create GameObjects outside this
            // serialized object.
            this.serializedObject.ApplyModifiedProperties();
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            this.DrawAddModifierAfterButton();
        }

        /// <summary>
        /// Traverses <paramref name="type"/> for serializable fields.
        /// </summary>
        /// <param name="type">The type to traverse.</param>
        /// <param name="includeBaseClasses">Should the traversal include base classes?</param>
        /// <param name="properties">The list of discovered serializeable properties.</param>
        protected void GetSerializeableProperties(Type type, bool includeBaseClasses, List<SerializedProperty> properties)
        {
            // If `includeBaseClasses` is true, it doesn't grab private fields from base classes for some reason...
            // So in that case, we do another pass to grab base class fields separately
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (FieldInfo field in type.GetFields(bindingFlags))
            {
                // Private fields count only when marked SerializeField. Public and protected
                // fields are always tried.
                if (field.IsPrivate && field.GetCustomAttributes(typeof(SerializeField), false).Length == 0)
                    continue;
                // FindProperty only finds top-level properties. Fields Unity doesn't serialize
                // return null and are dropped.
                SerializedProperty property = this.serializedObject.FindProperty(field.Name);
                if (property != null)
                {
                    properties.Add(property);
                }
            }

            // Recursively go through the base classes
            if (includeBaseClasses && type.BaseType != null && type.BaseType != typeof(VertexDataPlanetModifier))
            {
                // The walk stops before VertexDataPlanetModifier, so fields declared on that class
                // itself are never collected here.
                GetSerializeableProperties(type.BaseType, includeBaseClasses, properties);
            }
        }

        /// <summary>
        /// Called when this editor is set as active object
        /// </summary>
        protected virtual void OnEnable()
        {
            // Either property is null when the target has no serialized field of that name. The
            // rest of the editor checks _pass for null before using it.
            _name = this.serializedObject.FindProperty("_name");
            _order = this.serializedObject.FindProperty("_order");
            _pass = this.serializedObject.FindProperty("_pass");

            _properties = new List<SerializedProperty>();
            Type currentType = this.serializedObject.targetObject.GetType();
            GetSerializeableProperties(currentType, true, _properties);
            if (_pass != null)
            {
                // _pass is drawn by the pass control in DrawInspectorGUIBegin, so it is removed
                // here to avoid drawing it twice.
                _properties.RemoveAll(x => x.name == "_pass");
            }

            // Only common-pass modifiers limit the pass popup to SupportedPassTypes. Other
            // modifiers get the plain enum field.
            VertexDataCommonPassPlanetModifier modifier = this.serializedObject.targetObject as VertexDataCommonPassPlanetModifier;
            if (modifier != null)
            {
                VertexDataPlanetModifierPassType[] supportedPassTypes = modifier.SupportedPassTypes;
                _supportedPassOptions = supportedPassTypes.Select(x => x.ToString()).ToArray();
                _supportedPassOptionsList = new List<string>(_supportedPassOptions);
                _allPassOptionsList = new List<string>(_pass.enumNames);
            }
            else
            {
                _supportedPassOptions = null;
                _supportedPassOptionsList = null;
                _allPassOptionsList = null;
            }
        }

        /// <summary>
        /// Gets all types in <paramref name="assembly"/>.
        /// </summary>
        /// <param name="assembly">The assembly to check.</param>
        /// <returns></returns>
        private static Type[] GetTypes(Assembly assembly)
        {
            // Assemblies are skipped by name prefix, so the type scan only covers the remaining
            // assemblies. Any skipped or failing assembly contributes an empty array, so the
            // static constructor always finishes.
            string fullName = assembly.FullName;
            if (!fullName.StartsWith("UnityEngine") &&
                !fullName.StartsWith("UnityEditor") &&
                !fullName.StartsWith("Unity.") &&
                !fullName.StartsWith("Boo.") &&
                !fullName.StartsWith("UnityScript") &&
                !fullName.StartsWith("System") &&
                !fullName.StartsWith("mscorlib") &&
                !fullName.StartsWith("Microsoft.") &&
                !fullName.StartsWith("Mono.") &&
                !fullName.StartsWith("Dorteria.ModTools") &&
                !fullName.StartsWith("GalaxyCSharp") &&
                !fullName.StartsWith("nunit.") &&
                !fullName.StartsWith("SyntaxTree") &&
                !fullName.StartsWith("ExCSS.") &&
                !fullName.StartsWith("DOTween") &&
                !fullName.StartsWith("Mystery ") &&
                !fullName.StartsWith("ShaderForge") &&
                !fullName.StartsWith("Rewired_") &&
                !fullName.StartsWith("Sirenix"))
            {
                try
                {
                    // GetTypes throws if any type in the assembly can't load. In that case the
                    // whole assembly contributes no modifier types.
                    return assembly.GetTypes();
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat(
                        "Failed to get types for: {0}{1}{2}",
                        assembly.FullName,
                        Environment.NewLine,
                        ex);
                }
            }
            return new Type[0];
        }

        /// <summary>
        /// Draws UI for selecting a <see cref="VertexDataPlanetModifier"/> type and adding it to the <see cref="GameObject"/>.
        /// </summary>
        /// <param name="selectedIndex">The selected index for this UI (before or after).</param>
        /// <param name="siblingIndexOffset">The offset in the sibling index position between the new and current <see cref="VertexDataPlanetModifier"/>.</param>
        private void DrawAddModifierButton(ref int selectedIndex, int siblingIndexOffset)
        {
            EditorGUILayout.BeginHorizontal();
            selectedIndex = EditorGUILayout.Popup(selectedIndex, _modifierTypeNames, GUILayout.ExpandWidth(true));
            // Index 0 is the null placeholder, so pressing the button with it selected does
            // nothing.
            if (GUILayout.Button("Add Modifier", GUILayout.Width(60)) && _modifierTypes[selectedIndex] != null)
            {
                // The new modifier becomes a sibling of this modifier's GameObject, under the same
                // parent.
                Transform modifierTransform = ((VertexDataPlanetModifier)this.target).transform;

                Type modifierType = _modifierTypes[selectedIndex];
                GameObject gameObject = new GameObject(modifierType.Name);
                Component component = gameObject.AddComponent(modifierType);

                if (typeof(VertexDataCommonPassPlanetModifier).IsAssignableFrom(modifierType))
                {
                    // _pass is non-public, so it is set through reflection. This makes the new
                    // modifier start in the same pass as this one.
                    FieldInfo fieldInfo = typeof(VertexDataCommonPassPlanetModifier).GetField("_pass", BindingFlags.NonPublic | BindingFlags.Instance);
                    fieldInfo.SetValue(component, ((VertexDataPlanetModifier)this.target).Pass);
                }

                // Passing false keeps the new object's default local transform. If this modifier
                // has no parent, the new object becomes a scene root.
                gameObject.transform.SetParent(modifierTransform.parent, false);
                // This must come after SetParent, because the sibling index is relative to the new
                // parent. For example, with this modifier at index 3, "after" puts the new one at
                // 4, while "before" puts it at 3 and moves this one to 4.
                gameObject.transform.SetSiblingIndex(modifierTransform.GetSiblingIndex() + siblingIndexOffset);
            }
            EditorGUILayout.EndHorizontal();
        }
    }
}
