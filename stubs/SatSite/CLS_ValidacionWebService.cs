// Stand-in for LORVAVEX's validation web service (ValidacionWebService.asmx, SOAP 1.1 document/literal,
// namespace http://tempuri.org/): ValidateListArticle69_V2 / ValidateListArticle69B_V2 return, as a DataTable
// (schema + diffgram, as .NET serializes it), the RFC and Tipo of the LN69 / LN69B rows of the requested RFCs
// that are not deleted.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.SatSite
{
    static class CLS_ValidacionWebService
    {
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const string ServiceNs = "http://tempuri.org/";

        public static void Atender(HttpListenerContext ctx, string connectionString)
        {
            MemoryStream respuesta = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            try
            {
                XmlDocument peticion = new XmlDocument();
                peticion.Load(ctx.Request.InputStream);
                XmlNode operacion = peticion.GetElementsByTagName("Body", SoapNs)[0].SelectSingleNode("*");
                // Any operation other than ValidateListArticle69B_V2 is answered from LN69, where
                // an ASMX service would return a fault for an operation it does not define.
                string tabla = operacion.LocalName == "ValidateListArticle69B_V2" ? "LN69B" : "LN69";

                List<SqlParameter> rfcs = new List<SqlParameter>();
                foreach (XmlNode rfc in ((XmlElement)operacion).GetElementsByTagName("RFC"))
                {
                    rfcs.Add(new SqlParameter("@RFC" + rfcs.Count, rfc.InnerText));
                }
                DataTable dt = SqlHelper.ExecuteDatatable("SELECT RFC, Tipo FROM " + tabla +
                    " WHERE coalesce(Eliminado,0)=0 AND RFC IN (" + string.Join(",", rfcs.Select(p => p.ParameterName)) + ")", connectionString, rfcs.ToArray());
                dt.TableName = tabla;

                using (XmlWriter w = XmlWriter.Create(respuesta, settings))
                {
                    w.WriteStartElement("soap", "Envelope", SoapNs);
                    w.WriteStartElement("soap", "Body", SoapNs);
                    w.WriteStartElement(operacion.LocalName + "Response", ServiceNs);
                    w.WriteStartElement(operacion.LocalName + "Result", ServiceNs);
                    ((IXmlSerializable)dt).WriteXml(w);
                    w.WriteEndDocument();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                respuesta = new MemoryStream();
                using (XmlWriter w = XmlWriter.Create(respuesta, settings))
                {
                    w.WriteStartElement("soap", "Envelope", SoapNs);
                    w.WriteStartElement("soap", "Body", SoapNs);
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:Server");
                    w.WriteElementString("faultstring", e.Message);
                    w.WriteEndDocument();
                }
                ctx.Response.StatusCode = 500;
            }
            byte[] contenido = respuesta.ToArray();
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = contenido.Length;
            ctx.Response.OutputStream.Write(contenido, 0, contenido.Length);
        }
    }
}
