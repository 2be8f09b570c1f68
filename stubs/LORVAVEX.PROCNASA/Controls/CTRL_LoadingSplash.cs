// Stand-in for PROCNASA's loading splash: a small borderless WinForms window over its owner with
// two labels and a progress bar.
using System.Drawing;
using System.Windows.Forms;

namespace LORVAVEX.PROCNASA.Controls
{
    public class CTRL_LoadingSplash
    {
        private readonly Form owner;
        private Form window;
        private Label general, detail;
        private ProgressBar bar;

        public CTRL_LoadingSplash(Form owner)
        {
            this.owner = owner;
        }

        public void Show(string mssgGral, string mssgDet)
        {
            if (window == null || window.IsDisposed)
            {
                window = new Form { FormBorderStyle = FormBorderStyle.FixedToolWindow, Size = new Size(320, 120), StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false, ControlBox = false, Text = "Cargando" };
                general = new Label { Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleCenter };
                detail = new Label { Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleCenter };
                bar = new ProgressBar { Dock = DockStyle.Bottom, Height = 20, Style = ProgressBarStyle.Continuous };
                window.Controls.AddRange(new Control[] { bar, detail, general });
            }
            general.Text = mssgGral;
            detail.Text = mssgDet;
            if (!window.Visible) window.Show(owner);
            window.Refresh();
        }

        public void SetProgressValue(int value)
        {
            if (bar != null) bar.Value = value;
        }

        public void Refresh()
        {
            window?.Refresh();
        }

        public void Hide()
        {
            window?.Hide();
        }
    }
}
