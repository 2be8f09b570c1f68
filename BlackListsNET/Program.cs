using System;
using System.Windows.Forms;
using BlackListsNET.Forms.Reportes;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects;

namespace BlackListsNET
{
    static class Program
    {
        /// <summary>
        /// Abre el reporte de bitacora del articulo dado en la linea de comandos: 69 o 69B.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new BlacklistLogReportForm
            {
                CurrentArticle = args.Length > 0 && args[0] == "69B" ? CLS_Enums_Info.ArticleType.Art69B : CLS_Enums_Info.ArticleType.Art69
            });
        }
    }
}
