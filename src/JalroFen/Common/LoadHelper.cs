using System.IO;

namespace JalroFen.Common
{
    /// <summary>
    /// Reads the table files under StreamingAssets.
    /// </summary>
    public class LoadHelper
    {
        public static readonly LoadHelper Instance = new LoadHelper();

        /// <summary>
        /// Returns the whole text of the file at path.
        /// </summary>
        public string ReadJsonData(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
