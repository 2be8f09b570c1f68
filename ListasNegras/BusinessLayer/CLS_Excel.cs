#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
#endregion

namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer
{
    /// <summary>
    /// Lectura de los archivos CSV que publica el SAT.
    /// </summary>
    public class CLS_Excel
    {
        /// <method>GetCSVFile69New</method>
        /// <returns>DataTable</returns>
        /// <summary>Lee el archivo CSV del SAT (pagina de codigos 1252) y regresa una fila por cada linea, titulos y
        /// encabezados incluidos. La columna de la PosicionSAT de cada campo del catalogo que se toma del archivo
        /// (Excluir 0) lleva el nombre del campo (FieldLORVAVEX); las demas se llaman ColumnN.
        public static DataTable GetCSVFile69New(string FilePath, DataSet Layout, string Catalogo, string Articulo)
        {
            try
            {
                DataTable dt_Archivo = new DataTable(Catalogo);
                List<string[]> Lineas = new List<string[]>();
                int TotalColumnas = 0;

                #region LECTURA DEL ARCHIVO
                using (StreamReader reader = new StreamReader(FilePath, Encoding.GetEncoding(1252)))
                {
                    string linea;
                    while ((linea = reader.ReadLine()) != null)
                    {
                        string[] celdas = SepararCeldas(linea);
                        Lineas.Add(celdas);
                        if (celdas.Length > TotalColumnas) TotalColumnas = celdas.Length;
                    }
                }
                #endregion

                #region NOMBRES DE COLUMNAS DEL LAYOUT
                Dictionary<int, string> NombresLayout = new Dictionary<int, string>();
                DataRow[] drC = Layout.Tables["Catalogo"].Select("Nombre='" + Catalogo.Replace("'", "''") + "'");
                if (drC.Length != 0)
                {
                    DataRow[] drfs = Layout.Tables["Fields"].Select(string.Format("Catalogo_Id={0}", drC[0]["Catalogo_Id"]));
                    foreach (DataRow item in Layout.Tables["Field"].Select(string.Format("Fields_Id={0}", drfs[0]["Fields_Id"])))
                    {
                        int Posicion = Convert.ToInt32(item["PosicionSAT"].ToString() == "" ? "0" : item["PosicionSAT"].ToString());
                        if ((item["Excluir"].ToString() == "0" || item["Excluir"].ToString() == "") && Posicion > 0 && !NombresLayout.ContainsKey(Posicion))
                        {
                            NombresLayout.Add(Posicion, item["FieldLORVAVEX"].ToString());
                            // Un archivo con menos columnas que el layout deja vacias las que faltan.
                            if (Posicion > TotalColumnas) TotalColumnas = Posicion;
                        }
                    }
                }
                for (int i = 1; i <= TotalColumnas; i++)
                {
                    dt_Archivo.Columns.Add(NombresLayout.ContainsKey(i) ? NombresLayout[i] : "Column" + i.ToString(), typeof(string));
                }
                #endregion

                #region FILAS
                foreach (string[] celdas in Lineas)
                {
                    DataRow dr = dt_Archivo.NewRow();
                    for (int i = 0; i < celdas.Length; i++)
                        dr[i] = celdas[i];
                    dt_Archivo.Rows.Add(dr);
                }
                #endregion

                return dt_Archivo;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetCSVFile69New ({0}): {1}", Path.GetFileName(FilePath), ex.Message));
            }
        }

        /// <method>SepararCeldas</method>
        /// <returns>string[]</returns>
        /// <summary>Separa una linea CSV por comas; un valor entre comillas puede llevar comas y "" por comilla.
        private static string[] SepararCeldas(string Linea)
        {
            List<string> Celdas = new List<string>();
            StringBuilder sbCelda = new StringBuilder();
            bool EntreComillas = false;
            for (int i = 0; i < Linea.Length; i++)
            {
                char c = Linea[i];
                if (EntreComillas)
                {
                    if (c == '"' && i + 1 < Linea.Length && Linea[i + 1] == '"') { sbCelda.Append('"'); i++; }
                    else if (c == '"') EntreComillas = false;
                    else sbCelda.Append(c);
                }
                else if (c == '"') EntreComillas = true;
                else if (c == ',') { Celdas.Add(sbCelda.ToString().Trim()); sbCelda.Clear(); }
                else sbCelda.Append(c);
            }
            Celdas.Add(sbCelda.ToString().Trim());
            return Celdas.ToArray();
        }
    }
}
