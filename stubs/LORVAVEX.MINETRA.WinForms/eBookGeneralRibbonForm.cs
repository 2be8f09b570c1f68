// Stand-in for LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm: the base ribbon form of the MINETRA
// desktop programs (ribbon on top, client panel below, the shared images and the form-name bar item).
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace LORVAVEX.MINETRA.WinForms
{
    public class eBookGeneralRibbonForm : Form
    {
        protected RibbonControl RibbonControl;
        protected PanelControl ClientPanel;
        protected ImageCollection GeneralSmallImageCollection;
        protected RepositoryItemProgressBar RepositoryItemProgressBar1;
        protected BarStaticItem FormNameBarStaticItem;
        protected bool bEnableEvents = true;

        public eBookGeneralRibbonForm()
        {
            RibbonControl = new RibbonControl { Dock = DockStyle.Top };
            ClientPanel = new PanelControl { Dock = DockStyle.Fill };
            GeneralSmallImageCollection = new ImageCollection();
            RepositoryItemProgressBar1 = new RepositoryItemProgressBar();
            FormNameBarStaticItem = new BarStaticItem();
            Controls.Add(ClientPanel);
            Controls.Add(RibbonControl);
        }
    }
}
