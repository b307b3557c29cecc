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
                if (ShowOverBackground(new frmSettings()) == DialogResult.OK)
                {
                    SetRegistrationState();
                }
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
                ShowOverBackground(new frmHistory());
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

                frmConvert oFrmConvert = new frmConvert();
                oFrmConvert.oGetResolutions = GetAppRes;
                ShowOverBackground(oFrmConvert);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowConvertDialog", ex.Message);
            }
        }

        internal void ShowRegisterDialog()
        {
            try
            {
                ShowOverBackground(new frmRegister());
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowRegisterDialog", ex.Message);
            }
        }

        /// <summary>
        /// The register dialog with a notice: 1 the trial's download limit, 2 an expired key,
        /// 3 a private video (frmRegister(Int32 nState)).
        /// </summary>
        internal void ShowRegisterNagOther(int nState)
        {
            try
            {
                ShowOverBackground(new frmRegister(nState));
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowRegisterNagOther", ex.Message);
            }
        }

        /// <summary>
        /// Shows oDialog modal over a frmModalBackground, then disposes it and brings this form
        /// back to the front. frmRegister refreshes the main window itself when a key is entered.
        /// </summary>
        private DialogResult ShowOverBackground(Form oDialog)
        {
            frmModalBackground oFrmModalBackground = new frmModalBackground();
            oFrmModalBackground.Show(this);
            oFrmModalBackground.BringToFront();

            DialogResult oResult = oDialog.ShowDialog(this);
            oDialog.Dispose();

            oFrmModalBackground.Hide();
            oFrmModalBackground.Dispose();
            Activate();
            BringToFront();
            return oResult;
        }
    }
}
