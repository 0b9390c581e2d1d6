namespace ModApi.Editor
{
    using UnityEditor;
    using UnityEngine.Rendering;

    public partial class ModBuilderWindow
    {
        private void UpdateGraphicApis()
        {
            // Each platform a mod is saved for gets a fixed graphics API list instead of Unity's
            // automatic choice, so the shaders in the mod's bundles are built for the APIs the
            // game runs with.
            PlayerSettings.SetUseDefaultGraphicsAPIs(BuildTarget.StandaloneWindows64, false);
            PlayerSettings.SetGraphicsAPIs(BuildTarget.StandaloneWindows64, new[] { GraphicsDeviceType.Direct3D11 });
            PlayerSettings.SetUseDefaultGraphicsAPIs(BuildTarget.StandaloneOSX, false);
            PlayerSettings.SetGraphicsAPIs(BuildTarget.StandaloneOSX, new[] { GraphicsDeviceType.Metal });
            PlayerSettings.SetUseDefaultGraphicsAPIs(BuildTarget.Android, false);
            PlayerSettings.SetGraphicsAPIs(BuildTarget.Android, new[] { GraphicsDeviceType.OpenGLES3, GraphicsDeviceType.Vulkan });
        }
    }
}
