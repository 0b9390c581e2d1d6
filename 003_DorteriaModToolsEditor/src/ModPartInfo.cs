namespace Dorteria.ModTools.Core
{
    /// <summary>
    /// Describes one part of a mod as listed in the mod manifest.
    /// </summary>
    public struct ModPartInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModPartInfo"/> struct.
        /// </summary>
        /// <param name="id">The part id, or the designer part name.</param>
        /// <param name="prefabPath">The path of the part prefab, or null for a designer part.</param>
        /// <param name="xmlPath">The asset path of the part XML.</param>
        public ModPartInfo(string id, string prefabPath, string xmlPath)
        {
            this.Id = id;
            this.PrefabPath = prefabPath;
            this.XmlPath = xmlPath;
        }

        /// <summary>
        /// Gets the part id, or the designer part name.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the path of the part prefab, or null for a designer part.
        /// </summary>
        public string PrefabPath { get; }

        /// <summary>
        /// Gets the asset path of the part XML.
        /// </summary>
        public string XmlPath { get; }
    }
}
