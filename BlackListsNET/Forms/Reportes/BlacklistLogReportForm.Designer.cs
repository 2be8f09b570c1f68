using DevExpress.XtraBars;

namespace BlackListsNET.Forms.Reportes
{

    partial class BlacklistLogReportForm
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlacklistLogReportForm));
            this.ribbonPageHerramientas = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupHerramientas = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.barButtonItemActualizar = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemExportar = new DevExpress.XtraBars.BarButtonItem();
            this.gridControlBitacora = new DevExpress.XtraGrid.GridControl();
            this.gridViewBitacora = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnUsuario = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnAccion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnArticulo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMensaje = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnFechaVerificacion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnEmpresa = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalVerificacion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnCantidadEncontrados = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnCantidadProveedores = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalComprobantesProveedores_GDA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMontoTotalProveedores_GDA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalComprobantesProveedores_AUD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMontoTotalProveedores_AUD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnCantidadRFCClientes = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalComprobantesClientes_GDA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMontoTotalClientes_GDA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalComprobantesClientes_AUD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMontoTotalClientes_AUD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalComprobantes_GDA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMontoTotalComprobantes_GDA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTotalComprobantes_AUD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnMontoTotalComprobantes_AUD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnDivision = new DevExpress.XtraGrid.Columns.GridColumn();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlBitacora)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBitacora)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemActualizar,
            this.barButtonItemExportar});
            this.RibbonControl.LargeImages = this.imageCollection1;
            this.RibbonControl.MaxItemId = 11;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPageHerramientas});
            this.RibbonControl.Size = new System.Drawing.Size(790, 130);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.gridControlBitacora);
            this.ClientPanel.Location = new System.Drawing.Point(0, 130);
            this.ClientPanel.Size = new System.Drawing.Size(790, 438);
            // 
            // GeneralSmallImageCollection
            // 
            this.GeneralSmallImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("GeneralSmallImageCollection.ImageStream")));
            this.GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // ribbonPageHerramientas
            // 
            this.ribbonPageHerramientas.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupHerramientas});
            this.ribbonPageHerramientas.Name = "ribbonPageHerramientas";
            this.ribbonPageHerramientas.Text = "Herramientas";
            // 
            // ribbonPageGroupHerramientas
            // 
            this.ribbonPageGroupHerramientas.ItemLinks.Add(this.barButtonItemActualizar);
            this.ribbonPageGroupHerramientas.ItemLinks.Add(this.barButtonItemExportar);
            this.ribbonPageGroupHerramientas.Name = "ribbonPageGroupHerramientas";
            this.ribbonPageGroupHerramientas.Text = "Herramientas";
            // 
            // barButtonItemActualizar
            // 
            this.barButtonItemActualizar.Caption = "Actualizar";
            this.barButtonItemActualizar.Id = 9;
            this.barButtonItemActualizar.ImageOptions.LargeImageIndex = 0;
            this.barButtonItemActualizar.Name = "barButtonItemActualizar";
            this.barButtonItemActualizar.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.barButtonItemActualizar.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemActualizar_ItemClick);
            // 
            // barButtonItemExportar
            // 
            this.barButtonItemExportar.Caption = "Exportar";
            this.barButtonItemExportar.Id = 10;
            this.barButtonItemExportar.ImageOptions.LargeImageIndex = 2;
            this.barButtonItemExportar.Name = "barButtonItemExportar";
            this.barButtonItemExportar.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.barButtonItemExportar.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemExportar_ItemClick);
            // 
            // gridControlBitacora
            // 
            this.gridControlBitacora.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlBitacora.Location = new System.Drawing.Point(0, 0);
            this.gridControlBitacora.MainView = this.gridViewBitacora;
            this.gridControlBitacora.MenuManager = this.RibbonControl;
            this.gridControlBitacora.Name = "gridControlBitacora";
            this.gridControlBitacora.Size = new System.Drawing.Size(790, 438);
            this.gridControlBitacora.TabIndex = 0;
            this.gridControlBitacora.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewBitacora});
            // 
            // gridViewBitacora
            // 
            this.gridViewBitacora.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnUsuario,
            this.gridColumnAccion,
            this.gridColumnArticulo,
            this.gridColumnMensaje,
            this.gridColumnFechaVerificacion,
            this.gridColumnEmpresa,
            this.gridColumnTotalVerificacion,
            this.gridColumnCantidadEncontrados,
            this.gridColumnCantidadProveedores,
            this.gridColumnTotalComprobantesProveedores_GDA,
            this.gridColumnMontoTotalProveedores_GDA,
            this.gridColumnTotalComprobantesProveedores_AUD,
            this.gridColumnMontoTotalProveedores_AUD,
            this.gridColumnCantidadRFCClientes,
            this.gridColumnTotalComprobantesClientes_GDA,
            this.gridColumnMontoTotalClientes_GDA,
            this.gridColumnTotalComprobantesClientes_AUD,
            this.gridColumnMontoTotalClientes_AUD,
            this.gridColumnTotalComprobantes_GDA,
            this.gridColumnMontoTotalComprobantes_GDA,
            this.gridColumnTotalComprobantes_AUD,
            this.gridColumnMontoTotalComprobantes_AUD,
            this.gridColumnDivision});
            this.gridViewBitacora.GridControl = this.gridControlBitacora;
            this.gridViewBitacora.GroupCount = 2;
            this.gridViewBitacora.Name = "gridViewBitacora";
            this.gridViewBitacora.OptionsPrint.AutoWidth = false;
            this.gridViewBitacora.OptionsView.ColumnAutoWidth = false;
            this.gridViewBitacora.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumnDivision, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumnEmpresa, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // gridColumnUsuario
            // 
            this.gridColumnUsuario.Caption = "Usuario";
            this.gridColumnUsuario.FieldName = "Usuario";
            this.gridColumnUsuario.Name = "gridColumnUsuario";
            this.gridColumnUsuario.OptionsColumn.AllowEdit = false;
            this.gridColumnUsuario.Visible = true;
            this.gridColumnUsuario.VisibleIndex = 0;
            // 
            // gridColumnAccion
            // 
            this.gridColumnAccion.Caption = "Acción";
            this.gridColumnAccion.FieldName = "Accion";
            this.gridColumnAccion.Name = "gridColumnAccion";
            this.gridColumnAccion.OptionsColumn.AllowEdit = false;
            this.gridColumnAccion.Visible = true;
            this.gridColumnAccion.VisibleIndex = 1;
            // 
            // gridColumnArticulo
            // 
            this.gridColumnArticulo.Caption = "Articulo";
            this.gridColumnArticulo.FieldName = "Articulo";
            this.gridColumnArticulo.Name = "gridColumnArticulo";
            this.gridColumnArticulo.OptionsColumn.AllowEdit = false;
            this.gridColumnArticulo.Visible = true;
            this.gridColumnArticulo.VisibleIndex = 2;
            // 
            // gridColumnMensaje
            // 
            this.gridColumnMensaje.Caption = "Mensaje";
            this.gridColumnMensaje.FieldName = "Message";
            this.gridColumnMensaje.Name = "gridColumnMensaje";
            this.gridColumnMensaje.OptionsColumn.AllowEdit = false;
            this.gridColumnMensaje.Visible = true;
            this.gridColumnMensaje.VisibleIndex = 3;
            // 
            // gridColumnFechaVerificacion
            // 
            this.gridColumnFechaVerificacion.Caption = "Fecha Verificación";
            this.gridColumnFechaVerificacion.FieldName = "FechaVerificacion";
            this.gridColumnFechaVerificacion.Name = "gridColumnFechaVerificacion";
            this.gridColumnFechaVerificacion.OptionsColumn.AllowEdit = false;
            this.gridColumnFechaVerificacion.Visible = true;
            this.gridColumnFechaVerificacion.VisibleIndex = 4;
            // 
            // gridColumnEmpresa
            // 
            this.gridColumnEmpresa.Caption = "Empresa";
            this.gridColumnEmpresa.FieldName = "Empresa";
            this.gridColumnEmpresa.Name = "gridColumnEmpresa";
            this.gridColumnEmpresa.OptionsColumn.AllowEdit = false;
            this.gridColumnEmpresa.Visible = true;
            this.gridColumnEmpresa.VisibleIndex = 5;
            // 
            // gridColumnTotalVerificacion
            // 
            this.gridColumnTotalVerificacion.Caption = "Total Verificación";
            this.gridColumnTotalVerificacion.FieldName = "TotalVericacion";
            this.gridColumnTotalVerificacion.Name = "gridColumnTotalVerificacion";
            this.gridColumnTotalVerificacion.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalVerificacion.Visible = true;
            this.gridColumnTotalVerificacion.VisibleIndex = 19;
            // 
            // gridColumnCantidadEncontrados
            // 
            this.gridColumnCantidadEncontrados.Caption = "Cantidad Encontrados";
            this.gridColumnCantidadEncontrados.FieldName = "CantidadEncontrados";
            this.gridColumnCantidadEncontrados.Name = "gridColumnCantidadEncontrados";
            this.gridColumnCantidadEncontrados.OptionsColumn.AllowEdit = false;
            this.gridColumnCantidadEncontrados.Visible = true;
            this.gridColumnCantidadEncontrados.VisibleIndex = 20;
            // 
            // gridColumnCantidadProveedores
            // 
            this.gridColumnCantidadProveedores.Caption = "Proveedores Encontrados";
            this.gridColumnCantidadProveedores.FieldName = "CantidadRFCProveedores";
            this.gridColumnCantidadProveedores.Name = "gridColumnCantidadProveedores";
            this.gridColumnCantidadProveedores.OptionsColumn.AllowEdit = false;
            this.gridColumnCantidadProveedores.Visible = true;
            this.gridColumnCantidadProveedores.VisibleIndex = 5;
            // 
            // gridColumnTotalComprobantesProveedores_GDA
            // 
            this.gridColumnTotalComprobantesProveedores_GDA.Caption = "C. Proveedores Guardata";
            this.gridColumnTotalComprobantesProveedores_GDA.FieldName = "TotalComprobantesProveedores_GDA";
            this.gridColumnTotalComprobantesProveedores_GDA.Name = "gridColumnTotalComprobantesProveedores_GDA";
            this.gridColumnTotalComprobantesProveedores_GDA.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalComprobantesProveedores_GDA.Visible = true;
            this.gridColumnTotalComprobantesProveedores_GDA.VisibleIndex = 6;
            // 
            // gridColumnMontoTotalProveedores_GDA
            // 
            this.gridColumnMontoTotalProveedores_GDA.Caption = "Monto C. Proveedores Guardata";
            this.gridColumnMontoTotalProveedores_GDA.DisplayFormat.FormatString = "c2";
            this.gridColumnMontoTotalProveedores_GDA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnMontoTotalProveedores_GDA.FieldName = "MontoTotalProveedores_GDA";
            this.gridColumnMontoTotalProveedores_GDA.Name = "gridColumnMontoTotalProveedores_GDA";
            this.gridColumnMontoTotalProveedores_GDA.OptionsColumn.AllowEdit = false;
            this.gridColumnMontoTotalProveedores_GDA.Visible = true;
            this.gridColumnMontoTotalProveedores_GDA.VisibleIndex = 7;
            // 
            // gridColumnTotalComprobantesProveedores_AUD
            // 
            this.gridColumnTotalComprobantesProveedores_AUD.Caption = "C. Proveedores AuditaNET";
            this.gridColumnTotalComprobantesProveedores_AUD.FieldName = "TotalComprobantesProveedores_AUD";
            this.gridColumnTotalComprobantesProveedores_AUD.Name = "gridColumnTotalComprobantesProveedores_AUD";
            this.gridColumnTotalComprobantesProveedores_AUD.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalComprobantesProveedores_AUD.Visible = true;
            this.gridColumnTotalComprobantesProveedores_AUD.VisibleIndex = 8;
            // 
            // gridColumnMontoTotalProveedores_AUD
            // 
            this.gridColumnMontoTotalProveedores_AUD.Caption = "Monto C. Proveedores AuditaNET";
            this.gridColumnMontoTotalProveedores_AUD.DisplayFormat.FormatString = "c2";
            this.gridColumnMontoTotalProveedores_AUD.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnMontoTotalProveedores_AUD.FieldName = "MontoTotalProveedores_AUD";
            this.gridColumnMontoTotalProveedores_AUD.Name = "gridColumnMontoTotalProveedores_AUD";
            this.gridColumnMontoTotalProveedores_AUD.OptionsColumn.AllowEdit = false;
            this.gridColumnMontoTotalProveedores_AUD.Visible = true;
            this.gridColumnMontoTotalProveedores_AUD.VisibleIndex = 13;
            // 
            // gridColumnCantidadRFCClientes
            // 
            this.gridColumnCantidadRFCClientes.Caption = "Clientes Encontrados";
            this.gridColumnCantidadRFCClientes.FieldName = "CantidadRFCClientes";
            this.gridColumnCantidadRFCClientes.Name = "gridColumnCantidadRFCClientes";
            this.gridColumnCantidadRFCClientes.OptionsColumn.AllowEdit = false;
            this.gridColumnCantidadRFCClientes.Visible = true;
            this.gridColumnCantidadRFCClientes.VisibleIndex = 12;
            // 
            // gridColumnTotalComprobantesClientes_GDA
            // 
            this.gridColumnTotalComprobantesClientes_GDA.Caption = "C. Clientes Guardata";
            this.gridColumnTotalComprobantesClientes_GDA.FieldName = "TotalComprobantesClientes_GDA";
            this.gridColumnTotalComprobantesClientes_GDA.Name = "gridColumnTotalComprobantesClientes_GDA";
            this.gridColumnTotalComprobantesClientes_GDA.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalComprobantesClientes_GDA.Visible = true;
            this.gridColumnTotalComprobantesClientes_GDA.VisibleIndex = 11;
            // 
            // gridColumnMontoTotalClientes_GDA
            // 
            this.gridColumnMontoTotalClientes_GDA.Caption = "Monto C. Clientes Guardata";
            this.gridColumnMontoTotalClientes_GDA.DisplayFormat.FormatString = "c2";
            this.gridColumnMontoTotalClientes_GDA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnMontoTotalClientes_GDA.FieldName = "MontoTotalClientes_GDA";
            this.gridColumnMontoTotalClientes_GDA.Name = "gridColumnMontoTotalClientes_GDA";
            this.gridColumnMontoTotalClientes_GDA.OptionsColumn.AllowEdit = false;
            this.gridColumnMontoTotalClientes_GDA.Visible = true;
            this.gridColumnMontoTotalClientes_GDA.VisibleIndex = 10;
            // 
            // gridColumnTotalComprobantesClientes_AUD
            // 
            this.gridColumnTotalComprobantesClientes_AUD.Caption = "C. Clientes AuditaNET";
            this.gridColumnTotalComprobantesClientes_AUD.FieldName = "TotalComprobantesClientes_AUD";
            this.gridColumnTotalComprobantesClientes_AUD.Name = "gridColumnTotalComprobantesClientes_AUD";
            this.gridColumnTotalComprobantesClientes_AUD.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalComprobantesClientes_AUD.Visible = true;
            this.gridColumnTotalComprobantesClientes_AUD.VisibleIndex = 9;
            // 
            // gridColumnMontoTotalClientes_AUD
            // 
            this.gridColumnMontoTotalClientes_AUD.Caption = "Monto C. Clientes AuditaNET";
            this.gridColumnMontoTotalClientes_AUD.DisplayFormat.FormatString = "c2";
            this.gridColumnMontoTotalClientes_AUD.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnMontoTotalClientes_AUD.FieldName = "MontoTotalClientes_AUD";
            this.gridColumnMontoTotalClientes_AUD.Name = "gridColumnMontoTotalClientes_AUD";
            this.gridColumnMontoTotalClientes_AUD.OptionsColumn.AllowEdit = false;
            this.gridColumnMontoTotalClientes_AUD.Visible = true;
            this.gridColumnMontoTotalClientes_AUD.VisibleIndex = 14;
            // 
            // gridColumnTotalComprobantes_GDA
            // 
            this.gridColumnTotalComprobantes_GDA.Caption = "Total C. Guardata.";
            this.gridColumnTotalComprobantes_GDA.FieldName = "TotalComprobantes_GDA";
            this.gridColumnTotalComprobantes_GDA.Name = "gridColumnTotalComprobantes_GDA";
            this.gridColumnTotalComprobantes_GDA.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalComprobantes_GDA.Visible = true;
            this.gridColumnTotalComprobantes_GDA.VisibleIndex = 16;
            // 
            // gridColumnMontoTotalComprobantes_GDA
            // 
            this.gridColumnMontoTotalComprobantes_GDA.Caption = "Monto Total C. Guardata";
            this.gridColumnMontoTotalComprobantes_GDA.DisplayFormat.FormatString = "c2";
            this.gridColumnMontoTotalComprobantes_GDA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnMontoTotalComprobantes_GDA.FieldName = "MontoTotalComprobantes_GDA";
            this.gridColumnMontoTotalComprobantes_GDA.Name = "gridColumnMontoTotalComprobantes_GDA";
            this.gridColumnMontoTotalComprobantes_GDA.OptionsColumn.AllowEdit = false;
            this.gridColumnMontoTotalComprobantes_GDA.Visible = true;
            this.gridColumnMontoTotalComprobantes_GDA.VisibleIndex = 15;
            // 
            // gridColumnTotalComprobantes_AUD
            // 
            this.gridColumnTotalComprobantes_AUD.Caption = "Total C. AuditaNET";
            this.gridColumnTotalComprobantes_AUD.FieldName = "TotalComprobantes_AUD";
            this.gridColumnTotalComprobantes_AUD.Name = "gridColumnTotalComprobantes_AUD";
            this.gridColumnTotalComprobantes_AUD.OptionsColumn.AllowEdit = false;
            this.gridColumnTotalComprobantes_AUD.Visible = true;
            this.gridColumnTotalComprobantes_AUD.VisibleIndex = 17;
            // 
            // gridColumnMontoTotalComprobantes_AUD
            // 
            this.gridColumnMontoTotalComprobantes_AUD.Caption = "Monto Total C. AuditaNET";
            this.gridColumnMontoTotalComprobantes_AUD.DisplayFormat.FormatString = "c2";
            this.gridColumnMontoTotalComprobantes_AUD.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnMontoTotalComprobantes_AUD.FieldName = "MontoTotalComprobantes_AUD";
            this.gridColumnMontoTotalComprobantes_AUD.Name = "gridColumnMontoTotalComprobantes_AUD";
            this.gridColumnMontoTotalComprobantes_AUD.OptionsColumn.AllowEdit = false;
            this.gridColumnMontoTotalComprobantes_AUD.Visible = true;
            this.gridColumnMontoTotalComprobantes_AUD.VisibleIndex = 18;
            // 
            // gridColumnDivision
            // 
            this.gridColumnDivision.Caption = "Division";
            this.gridColumnDivision.FieldName = "Division";
            this.gridColumnDivision.Name = "gridColumnDivision";
            this.gridColumnDivision.OptionsColumn.AllowEdit = false;
            this.gridColumnDivision.Visible = true;
            this.gridColumnDivision.VisibleIndex = 21;
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "boreport2_32x32.png");
            this.imageCollection1.Images.SetKeyName(1, "mail_32x32.png");
            this.imageCollection1.InsertImage(BlackListsNET.Properties.Resources._2, "_2", typeof(BlackListsNET.Properties.Resources), 2);
            this.imageCollection1.Images.SetKeyName(2, "_2");
            // 
            // BlacklistLogReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(790, 599);
            this.Name = "BlacklistLogReportForm";
            this.Text = "";
            this.Load += new System.EventHandler(this.BlacklistLogReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlBitacora)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBitacora)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private DevExpress.XtraBars.BarButtonItem barButtonItemActualizar;
        private DevExpress.XtraBars.BarButtonItem barButtonItemExportar;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageHerramientas;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupHerramientas;
       

        private DevExpress.XtraGrid.GridControl gridControlBitacora;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewBitacora;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnUsuario;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAccion;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMensaje;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnFechaVerificacion;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnEmpresa;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalVerificacion;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCantidadEncontrados;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCantidadProveedores;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalComprobantesProveedores_GDA;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMontoTotalProveedores_GDA;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalComprobantesProveedores_AUD;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMontoTotalProveedores_AUD;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCantidadRFCClientes;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalComprobantesClientes_GDA;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMontoTotalClientes_GDA;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalComprobantesClientes_AUD;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMontoTotalClientes_AUD;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalComprobantes_GDA;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMontoTotalComprobantes_GDA;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTotalComprobantes_AUD;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnMontoTotalComprobantes_AUD;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDivision;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnArticulo;
    }
}
