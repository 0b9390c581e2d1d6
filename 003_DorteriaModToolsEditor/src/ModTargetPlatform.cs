namespace Dorteria.ModTools.Editor
{
    /// <summary>
    /// The platforms a mod can be saved for. Each one gets its own asset bundle and mod file.
    /// </summary>
    public enum ModTargetPlatform
    {
        Windows = 0,
        MacOS = 1,
        Android = 2
    }
}
