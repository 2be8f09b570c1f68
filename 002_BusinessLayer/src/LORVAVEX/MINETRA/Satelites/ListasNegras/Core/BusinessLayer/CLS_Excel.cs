namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer
{
    using System.Data;

    public class CLS_Excel
    {
        public static DataTable GetCSVFile69New(string FilePath, DataSet Layout, string Catalogo, string Articulo)
        {
            throw new System.NotImplementedException();
        }
    }
}
