// Stand-in for the Unity editor API (PlayerSettings, the TagManager and GraphicsSettings project settings assets,
// EditorUserBuildSettings and the build enums): settings objects kept as text dumps under ProjectSettings/, so a later
// editor session sees them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum BuildTarget
    {
        StandaloneOSX = 2,
        Android = 13,
        StandaloneWindows64 = 19,
    }

    public enum BuildTargetGroup
    {
        Unknown = 0,
        Standalone = 1,
    }

    public enum ApiCompatibilityLevel
    {
        NET_4_6 = 3,
        NET_Standard_2_0 = 6,
    }

    /// <summary>The project's player settings (ProjectSettings/ProjectSettings.asset).</summary>
    public sealed class PlayerSettings : Object
    {
        [SerializeField]
        private int activeInputHandler;

        [SerializeField]
        private bool m_StripUnusedMeshComponents = true;

        [SerializeField]
        private List<GroupSetting> m_ApiCompatibilityLevels = new List<GroupSetting>();

        [SerializeField]
        private List<TargetApis> m_GraphicsApis = new List<TargetApis>();

        private PlayerSettings()
        {
        }

        [Serializable]
        internal class GroupSetting
        {
            public BuildTargetGroup group;
            public ApiCompatibilityLevel level = ApiCompatibilityLevel.NET_Standard_2_0;
        }

        [Serializable]
        internal class TargetApis
        {
            public BuildTarget target;
            public bool useDefault = true;
            public GraphicsDeviceType[] apis = new GraphicsDeviceType[0];
        }

        private const string Path = "ProjectSettings/ProjectSettings.asset";

        private static PlayerSettings I => (PlayerSettings)AssetDatabase.GetEntry(Path).Main;

        private static void Save() => AssetDump.Write(AssetDatabase.GetEntry(Path));

        internal static SerializedObject GetSerializedObject() => new SerializedObject(I);

        public static bool stripUnusedMeshComponents
        {
            get => I.m_StripUnusedMeshComponents;
            set
            {
                I.m_StripUnusedMeshComponents = value;
                Save();
            }
        }

        public static ApiCompatibilityLevel GetApiCompatibilityLevel(BuildTargetGroup group) =>
            I.m_ApiCompatibilityLevels.FirstOrDefault(x => x.group == group)?.level ?? ApiCompatibilityLevel.NET_Standard_2_0;

        public static void SetApiCompatibilityLevel(BuildTargetGroup group, ApiCompatibilityLevel level)
        {
            GroupSetting s = I.m_ApiCompatibilityLevels.FirstOrDefault(x => x.group == group);
            if (s == null)
            {
                I.m_ApiCompatibilityLevels.Add(s = new GroupSetting { group = group });
            }

            s.level = level;
            Save();
        }

        private static TargetApis Apis(BuildTarget target)
        {
            TargetApis t = I.m_GraphicsApis.FirstOrDefault(x => x.target == target);
            if (t == null)
            {
                I.m_GraphicsApis.Add(t = new TargetApis { target = target, apis = DefaultApis(target) });
            }

            return t;
        }

        private static GraphicsDeviceType[] DefaultApis(BuildTarget target) => target == BuildTarget.StandaloneOSX ? new[] { GraphicsDeviceType.Metal }
            : target == BuildTarget.Android ? new[] { GraphicsDeviceType.Vulkan, GraphicsDeviceType.OpenGLES3 } : new[] { GraphicsDeviceType.Direct3D11 };

        public static void SetGraphicsAPIs(BuildTarget platform, GraphicsDeviceType[] apis)
        {
            Apis(platform).apis = apis?.ToArray() ?? new GraphicsDeviceType[0];
            Save();
        }

        public static void SetUseDefaultGraphicsAPIs(BuildTarget platform, bool automatic)
        {
            Apis(platform).useDefault = automatic;
            Save();
        }
    }

    /// <summary>The project's tags and layers (ProjectSettings/TagManager.asset): 32 layers, growable tags.</summary>
    internal sealed class TagManager : Object
    {
        [SerializeField]
        private List<string> tags = new List<string>();

        [SerializeField]
        private string[] layers = new[] { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI" }.Concat(Enumerable.Repeat(string.Empty, 26)).ToArray();
    }

    /// <summary>Loads ProjectSettings/*.asset: the stand-in's dump if the file holds one, else the defaults.</summary>
    internal static class ProjectSettingsAssets
    {
        internal static AssetDatabase.Entry Load(string path)
        {
            // Only a file starting with '{', this stub's own dump, is read; a settings file in
            // Unity's YAML format gets the defaults instead, while Unity reads it.
            if (File.Exists(path) && File.ReadAllText(path).TrimStart().StartsWith("{"))
            {
                return AssetDump.Read(path, null);
            }

            string file = System.IO.Path.GetFileName(path);
            Type type = file == "TagManager.asset" ? typeof(TagManager) : file == "GraphicsSettings.asset" ? typeof(GraphicsSettings) : file == "ProjectSettings.asset" ? typeof(PlayerSettings) : null;
            if (type == null)
            {
                return null;
            }

            var o = (Object)Activator.CreateInstance(type, true);
            o.name = System.IO.Path.GetFileNameWithoutExtension(path);
            return AssetDatabase.Register(path, o);
        }
    }

    public static class EditorUserBuildSettings
    {
        /// <summary>
        /// Fixed to StandaloneWindows64 in this stub; Unity returns whichever target the editor is
        /// currently set to build for.
        /// </summary>
        public static BuildTarget activeBuildTarget => BuildTarget.StandaloneWindows64;
    }
}
