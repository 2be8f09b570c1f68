/*
 * Holds the settings that GetSettingLN reads from the configuration file, grouped by region:
 * web-service credentials, SMTP server and mail addresses, mail template texts, the catalog URLs
 * for articles 69 and 69B, download and history folders with file names, and disk-space settings.
 * It is a plain property bag with no logic or checks. Every value keeps its type's default until
 * something sets it, so strings start as null, SmtpPort as 0 and SmtpSSL as false.
 */
namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects
{
    /// <summary>
    /// Valores de ConfigListasNegrasLORVAVEX.xml que lee CLS_ListanegraBAL.GetSettingLN.
    /// </summary>
    public class CLS_ConfigListasNegrasInfo
    {
        #region UsuarioWS
        public string UserName { get; set; }
        public string UserPass { get; set; }
        #endregion
        #region ConfiguracionCorreo
        public string SmtpServer { get; set; }
        /// <summary>
        /// No range check is made; an unset port stays 0.
        /// </summary>
        public int SmtpPort { get; set; }
        public string SmtpUserName { get; set; }
        public string SmtpPassword { get; set; }
        public string EmailSender { get; set; }
        public bool SmtpSSL { get; set; }
        #endregion
        #region DirectorioCorreos
        public string AdminEmail { get; set; }
        public string CCEmail { get; set; }
        #endregion
        #region ConfiguracionPlantilla
        public string TitleBodyResumen { get; set; }
        public string TitleBodyResumen69 { get; set; }
        public string TitleBodyResumen69B { get; set; }
        public string DisplayFrom { get; set; }
        public string Asunto { get; set; }
        #endregion
        #region DireccionesCatalogos
        public string URLCatalogo69 { get; set; }
        public string URLCatalogo69B { get; set; }
        #endregion
        #region DirectorioDescarga
        public string Descargas { get; set; }
        public string DirectorioHistorial { get; set; }
        public string LogErrores { get; set; }
        public string Dir_CSV_LORVAVEX { get; set; }
        public string Dir_CSV_NASATMP { get; set; }
        #endregion
        #region ArchivosConfiguracion
        public string URLDownloadCSVTMP { get; set; }
        public string URLDownloadCSV { get; set; }
        public string ListDownload { get; set; }
        public string ListLN69Local { get; set; }
        public string ListLN69BLocal { get; set; }
        public string ListArt69 { get; set; }
        public string ListArt69B { get; set; }
        public string DirscriptsUPDATE { get; set; }
        public string DirscriptsUPDATETMP { get; set; }
        #endregion
        #region EspacioDisco
        /// <summary>
        /// FreeSpace is kept as text, not as a number, so any conversion and its failure happen
        /// wherever the value is used.
        /// </summary>
        public string FreeSpace { get; set; }
        public string Type { get; set; }
        #endregion
    }
}
