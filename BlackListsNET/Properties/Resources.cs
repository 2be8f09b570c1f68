using System.Drawing;

namespace BlackListsNET.Properties
{
    /// <summary>
    /// Recursos del programa. La imagen "_2" del boton Exportar es un marcador en blanco.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap _2
        {
            get { return new Bitmap(32, 32); }
        }
    }
}
