using System;
using System.Windows.Forms;

namespace VideoGrabber
{
    /// <summary>
    /// The dialogs opened from the main window's menus and links: settings, history, convert
    /// and register. Each is shown modal over a frmModalBackground, as the About and update
    /// notices are.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Download folder, proxy and maximum active downloads. Saved settings show at once in
        /// the registered copy's limit label, and new downloads take them from Program.
        /// </summary>
        internal void ShowSettingsForm()
        {
            try
            {
                frmModalBackground oFrmModalBackground = new frmModalBackground();
                oFrmModalBackground.Show(this);
                oFrmModalBackground.BringToFront();

                frmSettings oFrmSettings = new frmSettings();
                DialogResult oResult = oFrmSettings.ShowDialog(this);
                oFrmSettings.Dispose();

                oFrmModalBackground.Hide();
                oFrmModalBackground.Dispose();

                if (oResult == DialogResult.OK)
                {
                    SetRegistrationState();
                }
                Activate();
                BringToFront();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowSettingsForm", ex.Message);
            }
        }

        internal void ShowHistoryForm()
        {
            try
            {
                frmModalBackground oFrmModalBackground = new frmModalBackground();
                oFrmModalBackground.Show(this);
                oFrmModalBackground.BringToFront();

                frmHistory oFrmHistory = new frmHistory();
                oFrmHistory.ShowDialog(this);
                oFrmHistory.Dispose();

                oFrmModalBackground.Hide();
                oFrmModalBackground.Dispose();
                Activate();
                BringToFront();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowHistoryForm", ex.Message);
            }
        }

        /// <summary>
        /// Conversion is a feature of the registered copy (StartDownload converts only when
        /// registered and SetRegistrationState locks its controls otherwise), so an unregistered
        /// copy gets the register dialog first.
        /// </summary>
        internal void ShowConvertDialog()
        {
            try
            {
                if (!Program.bRegistered)
                {
                    ShowRegisterDialog();
                    if (!Program.bRegistered)
                    {
                        return;
                    }
                }

                frmModalBackground oFrmModalBackground = new frmModalBackground();
                oFrmModalBackground.Show(this);
                oFrmModalBackground.BringToFront();

                frmConvert oFrmConvert = new frmConvert();
                oFrmConvert.oGetResolutions = GetAppRes;
                oFrmConvert.ShowDialog(this);
                oFrmConvert.Dispose();

                oFrmModalBackground.Hide();
                oFrmModalBackground.Dispose();
                Activate();
                BringToFront();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowConvertDialog", ex.Message);
            }
        }

        internal void ShowRegisterDialog()
        {
            ShowRegisterForm(new frmRegister());
        }

        /// <summary>
        /// The register dialog with a notice: 1 the trial's download limit, 2 an expired key,
        /// 3 a private video (frmRegister(Int32 nState)).
        /// </summary>
        internal void ShowRegisterNagOther(int nState)
        {
            ShowRegisterForm(new frmRegister(nState));
        }

        /// <summary>
        /// frmRegister refreshes the main window itself (SetRegistrationState) when a key is
        /// entered.
        /// </summary>
        private void ShowRegisterForm(frmRegister oFrmRegister)
        {
            try
            {
                frmModalBackground oFrmModalBackground = new frmModalBackground();
                oFrmModalBackground.Show(this);
                oFrmModalBackground.BringToFront();

                oFrmRegister.ShowDialog(this);
                oFrmRegister.Dispose();

                oFrmModalBackground.Hide();
                oFrmModalBackground.Dispose();
                Activate();
                BringToFront();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowRegisterForm", ex.Message);
            }
        }
    }
}
