// Stand-in for DevExpress.XtraEditors: the panel and progress-bar repository item of the base ribbon form.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemProgressBar : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}
