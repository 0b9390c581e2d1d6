using System.Text;

namespace Dorteria.ModTools.Core
{
    /// <summary>
    /// Holds what the mod tools share with the mod loader.
    /// </summary>
    public static class ModManager
    {
        /// <summary>
        /// Gets the bytes written raw at the start of a compressed mod file, before the gzip
        /// stream of its asset bundle. The loader compares the first bytes of a mod file with these
        /// to tell a compressed mod from a plain asset bundle. A new array is returned each time,
        /// so a caller cannot change the header.
        /// </summary>
        public static byte[] CompressedModByteHeader => Encoding.ASCII.GetBytes("DMTGZMOD");
    }
}
