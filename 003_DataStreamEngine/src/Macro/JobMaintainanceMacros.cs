/*
 * Rewrites the given file in place as UTF-8, replacing every occurrence of the text "DataCleaner."
 * with "DataStream." anywhere in its content.
 */
using System.IO;
using System.Text;

namespace DataStream.Engine.Macro
{
    public static class JobMaintainanceMacros
    {
        public static void MigrateFileNameSpace(string fileName)
        {
            string strSource = File.ReadAllText(fileName, Encoding.UTF8);
            File.WriteAllText(fileName, strSource.Replace("DataCleaner.", "DataStream."), Encoding.UTF8);
        }
    }
}
