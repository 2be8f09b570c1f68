/*
 * Exposes files embedded in the assembly as strings. Each property reads its resource again on
 * every access, so the text is never cached.
 */
namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.Properties
{
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Archivos por default incrustados en el ensamblado (carpeta Resources).
    /// </summary>
    internal static class Resources
    {
        internal static string DownloadExcel { get { return Read("DownloadExcel.xml"); } }
        internal static string XML_ART_69 { get { return Read("XML_ART_69.xml"); } }
        internal static string XML_ART_69B { get { return Read("XML_ART_69B.xml"); } }
        internal static string UpdateOrInsertLN { get { return Read("UpdateOrInsertLN.sql"); } }
        internal static string BodyListasNegrasResumen { get { return Read("BodyListasNegrasResumen.html"); } }
        internal static string ConfigListasNegrasLORVAVEX { get { return Read("ConfigListasNegrasLORVAVEX.xml"); } }

        private static string Read(string name)
        {
            // GetManifestResourceStream looks up the exact manifest name given, here a bare file
            // name. When no resource has that name it returns null, and the StreamReader
            // constructor then throws ArgumentNullException.
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name)))
                return reader.ReadToEnd();
        }
    }
}
