// Stand-in for PROCNASA's file helper: writes a text file, creating its folder.
using System.IO;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_FileAccess
    {
        public static void WriteTextFile(string path, string text)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, text);
        }
    }
}
