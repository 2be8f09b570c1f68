/*
 * Calls two SOAP operations of the validation web service. Each takes an XmlNode argument and
 * returns a DataTable. The endpoint is read from Settings when the proxy is built, so the host's
 * config file decides the URL. The credentials travel in an AuthSoapHd header taken from
 * AuthSoapHdValue.
 */
namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.ValidacionWebService
{
    using System.Data;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml;

    /// <summary>
    /// Proxy del servicio web de validacion de listas negras de LORVAVEX.
    /// </summary>
    [WebServiceBinding(Name = "ValidacionWebServiceSoap", Namespace = "http://tempuri.org/")]
    public class ValidacionWebService : SoapHttpClientProtocol
    {
        public AuthSoapHd AuthSoapHdValue { get; set; }

        public ValidacionWebService()
        {
            this.Url = Properties.Settings.Default.ListasNegras_ValidacionWebService_ValidacionWebService;
        }

        [SoapHeader("AuthSoapHdValue")]
        [SoapDocumentMethod("http://tempuri.org/ValidateListArticle69_V2", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataTable ValidateListArticle69_V2(XmlNode xmlRFC)
        {
            // Invoke returns the response values as an object array; element 0 is the operation's
            // return value, cast here to DataTable.
            return (DataTable)this.Invoke("ValidateListArticle69_V2", new object[] { xmlRFC })[0];
        }

        [SoapHeader("AuthSoapHdValue")]
        [SoapDocumentMethod("http://tempuri.org/ValidateListArticle69B_V2", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataTable ValidateListArticle69B_V2(XmlNode xmlRFC)
        {
            return (DataTable)this.Invoke("ValidateListArticle69B_V2", new object[] { xmlRFC })[0];
        }
    }

    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    [System.Xml.Serialization.XmlRoot(Namespace = "http://tempuri.org/", IsNullable = false)]
    public class AuthSoapHd : SoapHeader
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
