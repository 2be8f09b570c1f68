/*
 * Shows the companies of the EmpresasMinetraCorp table in a grid with a checkbox column and, on
 * Aceptar, copies the checked rows into dtConcentrado. The Load event runs CargarEmpresas, which
 * fills dtEmpresas, adds the Seleccionar column and binds the table to the grid. btnAceptar_Click
 * then filters that same table. Cancelar closes through its DialogResult and never touches
 * Seleccionar.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;

namespace BlackListsNET.Forms
{
    /// <summary>
    /// Seleccion de las empresas de Minetra Corp (division y empresa) que entran al reporte.
    /// Aceptar deja Seleccionar en true y las empresas marcadas en dtConcentrado; Cancelar deja
    /// Seleccionar en false.
    /// </summary>
    public class CompanySelectionDialog : Form
    {
        #region Atributos
        private DataGridView gridEmpresas;
        private Button btnAceptar;
        private Button btnCancelar;
        private DataTable dtEmpresas;
        public bool Seleccionar { get; set; }
        public DataTable dtConcentrado { get; set; }
        #endregion
        #region Constructor
        public CompanySelectionDialog()
        {
            InitializeComponent();
        }
        #endregion
        #region Metodos
        private void InitializeComponent()
        {
            this.gridEmpresas = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                Name = "gridEmpresas"
            };
            this.btnAceptar = new Button { Text = "Aceptar", Name = "btnAceptar", Location = new Point(232, 8), Size = new Size(80, 26) };
            this.btnCancelar = new Button { Text = "Cancelar", Name = "btnCancelar", Location = new Point(318, 8), Size = new Size(80, 26), DialogResult = DialogResult.Cancel };
            this.btnAceptar.Click += new EventHandler(this.btnAceptar_Click);
            var panelBotones = new Panel { Dock = DockStyle.Bottom, Height = 42 };
            panelBotones.Controls.Add(this.btnAceptar);
            panelBotones.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.gridEmpresas);
            this.Controls.Add(panelBotones);
            this.AcceptButton = this.btnAceptar;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new Size(410, 260);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "CompanySelectionDialog";
            this.Text = "Empresas Minetra Corp";
            this.Load += new EventHandler(this.CompanySelectionDialog_Load);
        }

        private void CargarEmpresas()
        {
            CLS_ListanegraBAL listasBAL = new CLS_ListanegraBAL();
            listasBAL.GetSettingLN();
            dtEmpresas = SqlHelper.ExecuteDatatable("SELECT IdEmpresa, Division, Empresa FROM EmpresasMinetraCorp ORDER BY Division, Empresa;", listasBAL.ConnectionString);
            DataColumn marca = dtEmpresas.Columns.Add("Seleccionar", typeof(bool));
            // SetOrdinal(0) puts the checkbox first in the grid, because the grid generates its
            // columns in table order.
            marca.SetOrdinal(0);
            // The checkbox lives in the DataTable, not only in the grid. Each row starts at false,
            // so the bool cast in btnAceptar_Click never meets DBNull.
            foreach (DataRow row in dtEmpresas.Rows)
                row["Seleccionar"] = false;
            gridEmpresas.DataSource = dtEmpresas;
            gridEmpresas.Columns["IdEmpresa"].Visible = false;
            gridEmpresas.Columns["Seleccionar"].HeaderText = "";
            gridEmpresas.Columns["Seleccionar"].Width = 30;
            gridEmpresas.Columns["Division"].Width = 120;
            gridEmpresas.Columns["Empresa"].Width = 240;
            gridEmpresas.Columns["Division"].HeaderText = "División";
            gridEmpresas.Columns["Division"].ReadOnly = true;
            gridEmpresas.Columns["Empresa"].ReadOnly = true;
        }
        #endregion
        private void CompanySelectionDialog_Load(object sender, EventArgs e)
        {
            try
            {
                CargarEmpresas();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Empresas", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            // EndEdit commits a checkbox cell still in edit mode. Without it, the last click may
            // not reach dtEmpresas before filtering.
            gridEmpresas.EndEdit();
            // Clone copies the columns, Seleccionar included, but no rows. If loading failed,
            // dtEmpresas is null and the result is an empty table with no columns.
            DataTable seleccion = dtEmpresas == null ? new DataTable() : dtEmpresas.Clone();
            if (dtEmpresas != null)
                foreach (DataRow row in dtEmpresas.Rows.Cast<DataRow>().Where(r => (bool)r["Seleccionar"]))
                    seleccion.ImportRow(row);
            dtConcentrado = seleccion;
            Seleccionar = true;
            DialogResult = DialogResult.OK;
        }
    }
}
