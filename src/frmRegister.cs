/*
 * Shows a borderless registration dialog where the user types a license key, has it verified
 * through Program, or opens a purchase page in the browser. The constructors fill labels from
 * localized resources and resize fonts for some languages. The overload taking a state number also
 * shows a red banner in the header explaining why the dialog appeared. On load the caption,
 * subheading and close button are set, and an unregistered user's key box is pre-filled from
 * sTempRegKey, so a caller must assign that field before the form loads. Each handler catches its
 * own exceptions and writes them to the error log rather than letting them escape.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Resources;
using System.Reflection;

#endregion //Using Directives

namespace VideoGrabber
{
    /// <summary>
    /// This class provides the GUI for registering VG
    /// </summary>
    public partial class frmRegister : System.Windows.Forms.Form
    {
        /// <summary>
        /// Technically should be blank, but when uninstalling and reinstalling the software
        /// we need to retain the key somehow so it is temporarily stored here
        /// </summary>
        public string sTempRegKey = string.Empty;
        /// <summary>
        /// Tagged with the class name in the constructor; every handler writes a caught exception's
        /// message here under its own method name.
        /// </summary>
        private cErrorLog oErrorLog = new cErrorLog();

        /// <summary>
        /// Initializes a new instance of the <see cref="frmRegister"/> class.
        /// </summary>
        public frmRegister()
        {
            InitializeComponent();

            this.oErrorLog.ClassName = "frmRegister";
            this.oErrorLog.DisableLogging = Program.DisableLogging;

            // The chained assignment gives the caption, the header label and the register button
            // the same localized text; frmRegister_Load later replaces the caption again.
            this.Text = this.lblMainHeading.Text = this.btnRegisterNow.Text = Properties.Resources.Register_RegisterNow;
            lblMessage1.Text = Properties.Resources.Register_simultaneousline1;
            // The default banner text joins two resource lines with a space. State 1 of the other
            // constructor keeps this text, while states 2 and 3 overwrite it.
            lblMessage1.Text += " " + Properties.Resources.Register_simultaneousline2;
            label5.Text = Properties.Resources.Register_Alreadykey;
            label1.Text = Properties.Resources.Register_EnterKeyLabel + " " + Properties.Resources.Register_RegisterNow;
            label4.Text = Properties.Resources.Register_NeedKey;
            label8.Text = Properties.Resources.Register_PurchaseFull;
			this.cCustomColorButton1.Text = Properties.Resources.Register_PurchaseNow;

            // Tooltips take each control's text at the moment they are set, so they must come
            // after the localized assignments above, or they would show the designer strings.
            toolTip1.SetToolTip(this.btnRegisterNow, this.btnRegisterNow.Text);
            toolTip1.SetToolTip(this.cCustomColorButton1, this.cCustomColorButton1.Text);
            toolTip1.SetToolTip(this.label1, this.label1.Text);
            toolTip1.SetToolTip(this.label8, this.label8.Text);
            toolTip1.SetToolTip(this.lblMainHeading, this.lblMainHeading.Text);

            // Each override keeps pixel units and the existing family and style, changing only the
            // size. Russian shrinks the 22px heading to 18px, Hindi raises body labels, links and
            // buttons to 15px, and Turkish shrinks label1 to 11px and gives it a fixed string
            // instead of a resource.
            if (Program.sLanguageCode == "ru")
            {
                lblMainHeading.Font = new Font(lblMainHeading.Font.FontFamily, 18f, lblMainHeading.Font.Style, GraphicsUnit.Pixel);
            } else if (Program.sLanguageCode == "hi")
            {
                this.btnRegisterNow.Font = new Font(btnRegisterNow.Font.FontFamily, 15f, btnRegisterNow.Font.Style, GraphicsUnit.Pixel);
                cCustomColorButton1.Font = new Font(cCustomColorButton1.Font.FontFamily, 15f, cCustomColorButton1.Font.Style, GraphicsUnit.Pixel);
                label1.Font = new Font(label1.Font.FontFamily, 15f, label1.Font.Style, GraphicsUnit.Pixel);
                label4.Font = new Font(label4.Font.FontFamily, 15f, label4.Font.Style, GraphicsUnit.Pixel);
                label5.Font = new Font(label5.Font.FontFamily, 15f, label5.Font.Style, GraphicsUnit.Pixel);
                label8.Font = new Font(label8.Font.FontFamily, 15f, label8.Font.Style, GraphicsUnit.Pixel);
                lblMessage1.Font = new Font(lblMessage1.Font.FontFamily, 15f, lblMessage1.Font.Style, GraphicsUnit.Pixel);
                lblMessage2.Font = new Font(lblMessage2.Font.FontFamily, 15f, lblMessage2.Font.Style, GraphicsUnit.Pixel);
                lblSubHeading.Font = new Font(lblSubHeading.Font.FontFamily, 15f, lblSubHeading.Font.Style, GraphicsUnit.Pixel);
                lnkContinueTrial.Font = new Font(lnkContinueTrial.Font.FontFamily, 15f, lnkContinueTrial.Font.Style, GraphicsUnit.Pixel);
            } else if (Program.sLanguageCode == "tr")
            {
                label1.Font = new Font(label1.Font.FontFamily, 11f, label1.Font.Style, GraphicsUnit.Pixel);
                label1.Text = "Lütfen aşağıdaki metin kutusuna kayıt anahtarını girin ve Şimdi kayıt Ol'a tıklayın";
            }
        }//frmRegister()

        /// <summary>
        /// Initializes a new instance of the <see cref="frmRegister"/> class.
        /// </summary>
        /// <param name="nState">State of the n.</param>
        public frmRegister(Int32 nState)
            : this()
        {
            // Any positive state narrows the heading to 150px so that it ends before the banner
            // labels at x=165, then shows both banner labels and returns early. Zero or a negative
            // state instead widens the heading to 400px and leaves the banner hidden.
            if (nState > 0)
            {
                lblMainHeading.Width = 150;

                // This is a separate if, so after state 3 the chain below matches neither 2 nor 1
                // and the height stays 47. States above 3 keep the default text and the designer
                // height.
                if (nState == 3)
                {
                    lblMessage1.Text = Properties.Resources.Register_PrivateVideo;
                    lblMessage1.Height = 47;
                }
                // State 2 fills both lines, so lblMessage1 is cut to 23px. Starting at y=9 it then
                // ends at 32, just above lblMessage2 at y=33.
                if (nState == 2)
                {
                    lblMessage1.Text = Properties.Resources.Main_KeyExpired;
                    lblMessage2.Text = Properties.Resources.Register_PleaseRenew;
                    lblMessage1.Height = 23;
                } else if (nState == 1)
                {
                    lblMessage1.Height = 47;
                }

                // In states 1 and 3, lblMessage2 is made visible with no text, because only state
                // 2 assigns it.
                lblMessage1.Visible = lblMessage2.Visible = true;

                toolTip1.SetToolTip(lblMessage1, lblMessage1.Text);
                toolTip1.SetToolTip(lblMessage2, lblMessage2.Text);

                return;
            } else
            {
                lblMainHeading.Width = 400;
            }
        }//frmRegister()

        #region +++ Event Handlers ++++++++++++++++++++++++++

        private void frmRegister_Load(object sender, EventArgs e)
        {
            try
            {
                //Will set the AssemblyTitle in caption. It will be like Register for VideoGrabber /
                //Register for VideoGrabber - Trial
                this.Text = Program.GetAssemblyTitle();

                // Register_SubHeading is a format string whose {0} placeholder receives
                // Program.sApplicationProduct.
                lblSubHeading.Text = string.Format(Properties.Resources.Register_SubHeading, Program.sApplicationProduct);
                this.lnkContinueTrial.Text = Properties.Resources.Register_ContinueTrial;

                // Mono stacks a child window over its siblings only when it is shown, so the close
                // button is hidden here and shown below, over the header panel.
                btnClose.Visible = false;
                // Both branches hide the continue-trial link and show the close button. They
                // differ only in that an unregistered user gets sTempRegKey put into the key box
                // when it is non-empty.
                if (Program.bRegistered)
                {
                    lnkContinueTrial.Visible = false;
                    this.btnClose.Visible = true;
                } else
                {
                    lnkContinueTrial.Visible = false;
                    btnClose.Visible = true;

                    if (!string.IsNullOrEmpty(this.sTempRegKey))
                    {
                        txtKey.Text = this.sTempRegKey;
                    }
                }//if-else

                // Raising and activating the form puts the dialog on top, where it receives
                // keyboard input.
                this.BringToFront();
                this.Activate();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("frmRegister_Load", ex.Message);
            }
        }// frmRegister_Load()

        private void btnRegisterNow_Click(object sender, EventArgs e)
        {
            try
            {
                string sTextWithoutSpaces = txtKey.Text;
                int nSpaceCount = 0;
                // Control characters are stripped first, then the regex drops every character
                // other than ASCII letters, digits and hyphens. The cleaned text is written back
                // so the user sees what will be checked, and nSpaceCount holds its length, not a
                // count of spaces. Example: " ab-12 \r\n" becomes "ab-12", so nSpaceCount is 5.
                if (!string.IsNullOrEmpty(sTextWithoutSpaces))
                {
                    sTextWithoutSpaces = sTextWithoutSpaces.Replace(Environment.NewLine, "");
                    sTextWithoutSpaces = sTextWithoutSpaces.Replace("\t", "");
                    sTextWithoutSpaces = sTextWithoutSpaces.Replace("\r", "");
                    sTextWithoutSpaces = sTextWithoutSpaces.Replace("\n", "");
                    sTextWithoutSpaces = sTextWithoutSpaces.Replace("\0", "");

                    string sPattern = "[^a-zA-Z0-9-]";
                    sTextWithoutSpaces = Regex.Replace(sTextWithoutSpaces, sPattern, "", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    txtKey.Text = sTextWithoutSpaces;

                    // A length of zero means the box was empty or held only removed characters;
                    // either way txtKey.Text is now empty and the user is asked to enter a key.
                    nSpaceCount = sTextWithoutSpaces.Length;
                }
                ///check of on NULL
                if (string.IsNullOrEmpty(txtKey.Text))
                {
                    //message to inform the user to enter key
                    MessageBox.Show(Properties.Resources.Register_EnterKey, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                } else if (nSpaceCount > 0 && nSpaceCount < 37)
                {
                    //This is done becoz we dont want to break the software registration. pls dont remove this code
                    MessageBox.Show(Properties.Resources.Register_EnterKeyProper, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Any cleaned key of 1 to 36 characters stops here without being verified,
                    // such as "ab-12" with length 5. Only keys of 37 or more characters reach
                    // Program.RegisterVerify.
                    return;
                } else
                {
                    string sMsg = string.Empty;
                    // The email is captured before verification so the comparison below can tell
                    // whether the call replaced it.
                    string sTempEmail = Program.sUserEmail;

                    // We are doing this conversion -- o to 0 -- to avoid customer confusion due to 0's and O's in the license key
                    string sRegisterKey = txtKey.Text;
                    // The letter O in either case becomes the digit zero, both in the key sent for
                    // verification and in the box. A key typed with O in place of 0 therefore
                    // still matches, and no key containing the letter O is ever sent.
                    if (!string.IsNullOrEmpty(sRegisterKey))
                    {
                        sRegisterKey = sRegisterKey.Replace("o", "0");
                        sRegisterKey = sRegisterKey.Replace("O", "0");
                        txtKey.Text = sRegisterKey;
                    }
                    int nRetValue = Program.RegisterVerify(sRegisterKey, out sMsg);
                    bool bIsEmailChange = false;

                    // A different non-empty email after verification sets bIsEmailChange, which is
                    // passed on to SaveInRegistry. An email that ends up empty is restored from
                    // the value captured before the call.
                    if (!string.IsNullOrEmpty(Program.sUserEmail))
                    {
                        if (Program.sUserEmail != sTempEmail)
                        {
                            bIsEmailChange = true;
                        }
                    } else if (!string.IsNullOrEmpty(sTempEmail))
                    {
                        Program.sUserEmail = sTempEmail;
                    }
                    // A return of 0 is the only value treated as success: only then is the result
                    // saved to the registry and the dialog closed. The main form refreshes its
                    // registration state, and sMsg is shown, for every result.
                    if (nRetValue == 0)
                    {
                        Program.SaveInRegistry(bIsEmailChange);
                    }

                    Program.oFrmMain.SetRegistrationState();

                    MessageBox.Show(sMsg, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    if (nRetValue == 0)
                    {
                        //if registered close the register window
                        Close();
                    }


                }
                }catch (Exception ex)
            {
                oErrorLog.Write("btnRegisterNow_Click", ex.Message);
            }
        }

        /// <summary>
        /// The link only closes the dialog; registration state is left unchanged.
        /// </summary>
        private void lnkContinueTrial_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // for continue trail button
                this.Close();
            } catch (Exception ex)
            {
                oErrorLog.Write("lnkContinueTrial_LinkClicked", ex.Message);
            }

        }

        private void cCustomColorButton1_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the purchase page with the system's default handler for web addresses,
                // passing the setup source and campaign as query parameters.
                System.Diagnostics.Process.Start("https://www.vendor-site.example/en/software/video-grabber/purchase/?utm_source=" + Program.sSetupSource + "&utm_campaign=" + Program.sSetupCampaign + "&step=app_rbuy");
            } catch (Exception ex)
            {
                oErrorLog.Write("cCustomColorButton1_Click", ex.Message);
            }
        }

        /// <summary>
        /// Closing this way changes no registration state; a key is kept only if
        /// btnRegisterNow_Click already saved it.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            } catch (Exception ex)
            {
                oErrorLog.Write("btnClose_Click", ex.Message);
            }
        }

        #endregion //+++ Event Handlers ++++++++++++++++++++++++++
    }
}
