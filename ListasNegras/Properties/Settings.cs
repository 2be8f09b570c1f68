namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.Properties
{
    using System.Configuration;

    /// <summary>
    /// Configuracion de la aplicacion; el archivo .config del programa que carga el plug-in puede cambiar la URL.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [SpecialSetting(SpecialSetting.WebServiceUrl)]
        [DefaultSettingValue("http://127.0.0.1:8089/ValidacionWebService.asmx")]
        public string ListasNegras_ValidacionWebService_ValidacionWebService
        {
            get { return (string)this["ListasNegras_ValidacionWebService_ValidacionWebService"]; }
        }
    }
}
