/*
 * Runs one command chosen by a text argument and returns a response object whose payload is a
 * one-row XML table. ExecuteOption splits the argument string on spaces and lets Login pull out
 * the option key. It then runs one of three operations on a DownloadLN_LORVAVEX instance and
 * converts that instance's pipe-delimited result string through GetResponseFromString. ResponseSZ
 * and IDbitacora live on the instance, so a failure reports the log id of the last option that ran
 * on the same object, or "1" if none did.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer.Process;

public class CLS_Execute
{
    public string OptionKey { get; set; }
    public List<string> ParameterList { get; set; }

    CLS_ServerZeroClient.Response ResponseSZ = new CLS_ServerZeroClient.Response();
    string IDbitacora = "1";

    public CLS_Execute() { }

    /// <summary>
    /// Token 2 becomes OptionKey and tokens 3 onward go into a new ParameterList; for args "a b LNA
    /// x y" that gives OptionKey "LNA" and ParameterList [x, y]. An empty return means success, and
    /// any other text is the error.
    /// </summary>
    public string Login(string[] Parameters, string Path)
    {
        try
        {
            if (Parameters.Length > 2)
            {
                OptionKey = Parameters[2];
                if (Parameters.Length > 3)
                {
                    ParameterList = new List<string>();

                    for (int i = 3; i < Parameters.Length; i++)
                        ParameterList.Add(Parameters[i]);
                }
            }
            else
            {
                return "No se ha especificado la opción a ejecutar";
            }

            return string.Empty;
        }
        catch (Exception ex) { return ex.Message; }
    }

    public object ExecuteOption(string Id, string args, string path)
    {

        try
        {
            var Parameters = args.Split(' ');
            string err = this.Login(Parameters, path);

            if (!string.IsNullOrEmpty(err)) throw new Exception(err);

            // LNA runs Start, LNB runs Start2 and LNC runs CheckFreeSpaceLN, each on a new
            // instance built with Id; each case copies strResult into ResponseSZ and IdBitacoras
            // into IDbitacora.
            switch (this.OptionKey)
            {
                //ListasNegras
                case "LNA":
                    DownloadLN_LORVAVEX DLNA = new DownloadLN_LORVAVEX(Id);
                    DLNA.Start();
                    ResponseSZ = GetResponseFromString(DLNA.strResult);
                    IDbitacora = DLNA.IdBitacoras.ToString();
                    break;
                case "LNB":
                    DownloadLN_LORVAVEX LNB = new DownloadLN_LORVAVEX(Id);
                    LNB.Start2();
                    ResponseSZ = GetResponseFromString(LNB.strResult);
                    IDbitacora = LNB.IdBitacoras.ToString();
                    break;
                case "LNC"://Revision de espacio libre en carpeta
                    DownloadLN_LORVAVEX LNC = new DownloadLN_LORVAVEX(Id);
                    LNC.CheckFreeSpaceLN();
                    ResponseSZ = GetResponseFromString(LNC.strResult);
                    IDbitacora = LNC.IdBitacoras.ToString();
                    break;
                default:
                    throw new Exception(string.Format("La opción especificada [{0}] no existe", this.OptionKey));
            }
            return ResponseSZ;
        }
        catch (Exception ex)
        {

            // The bool concatenates as "False", and the seven trailing pipes make exactly ten
            // fields, enough to pass the length check, so an error yields OK false with the
            // message as Description.
            ResponseSZ = GetResponseFromString(IDbitacora + "|" + false + "|" + ex.Message + "|||||||");
            return ResponseSZ;
        }
    }

    /// <summary>
    /// Fewer than ten pipe fields returns a default Response; only the exact lowercase "true" in
    /// field 1 sets OK, and fields past the tenth are dropped from Campo1..Campo10.
    /// </summary>
    CLS_ServerZeroClient.Response GetResponseFromString(string _result)
    {
        CLS_ServerZeroClient.Response ZSResponse = new CLS_ServerZeroClient.Response();

        try
        {
            string[] FullResult = _result.Split('|');

            if (FullResult.Length < 10) return ZSResponse;
            ZSResponse.OK = FullResult[1] == "true";
            ZSResponse.Description = FullResult[2];

            DataTable OUTPUT = new DataTable("Response");

            for (int i = 1; i <= 10; i++)
                OUTPUT.Columns.Add("Campo" + i.ToString(), typeof(string));

            DataRow MyRow = OUTPUT.NewRow();
            for (int i = 0; i < 10; i++)
                MyRow[i] = FullResult[i];

            OUTPUT.Rows.Add(MyRow);

            DataSet ds = new DataSet("Result");
            ds.Tables.Add(OUTPUT);

            ZSResponse.Data = ds.GetXml();

            return ZSResponse;
        }
        catch (Exception ex) { throw new Exception(ex.Message); }
    }
}
