using System;
using System.Drawing;
using System.Windows.Forms;

namespace VideoGrabber
{
    /// <summary>
    /// Borderless, dimmed backdrop laid over the owner window while a modal dialog is open.
    /// Callers show it with Show(owner) before ShowDialog and hide and dispose it afterwards.
    /// </summary>
    public class frmModalBackground : Form
    {
        #region Form Constructor
        public frmModalBackground()
        {
            InitializeComponent();
        }
        #endregion

        #region Form Events
        private void frmModalBackground_Load(object sender, EventArgs e)
        {
            try
            {
                // Covers exactly the owner window; without an owner it covers the screen.
                if (this.Owner != null)
                {
                    this.Bounds = this.Owner.Bounds;
                }
                else
                {
                    this.Bounds = Screen.PrimaryScreen.Bounds;
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmModalBackground_Load", ex.Message, "frmModalBackground");
            }
        }
        #endregion

        #region Designer
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmModalBackground
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Black;
            this.ClientSize = new Size(300, 300);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmModalBackground";
            this.Opacity = 0.5;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = string.Empty;
            this.Load += new EventHandler(frmModalBackground_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
