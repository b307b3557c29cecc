/*
 * Checks that embedded resources reach the code that reads them: the register window's caption and
 * key picture, the main window's resx entries, and a downloader string looked up under a
 * non-English UI culture. Private members are reached by reflection, so renaming picKey or
 * GetCultureSpecificResourceString breaks these tests at run time rather than at compile time.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VideoGrabber.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void RegisterForm_ShowsResourceTextAndDesignerImage()
        {
            using (frmRegister oForm = new frmRegister())
            {
                // The constructor sets the caption from Properties.Resources.Register_RegisterNow.
                Assert.Equal("Register Now", oForm.Text);

                // frmRegister.Designer.cs sets picKey.Image from Properties.Resources.Register_key.
                PictureBox picKey = (PictureBox)typeof(frmRegister)
                    .GetField("picKey", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oForm);
                // A null here means the designer code did not assign a picture to picKey.
                Assert.NotNull(picKey.Image);
            }
        }

        [Fact]
        public void MainFormResx_HoldsWhatItsDesignerAsksFor()
        {
            // frmMain.Designer.cs reads these through a ComponentResourceManager for frmMain.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
            Assert.NotNull(resources.GetObject("tabAddUrl.NormalImage") as Image);
            Assert.False(string.IsNullOrEmpty(resources.GetString("btnPauseResume.ToolTip")));

            using (Form oForm = new Form())
            {
                // "$this" is the key ComponentResourceManager uses for the form's own properties,
                // so this applies frmMain's stored ClientSize and Icon to a plain Form without
                // building frmMain.
                resources.ApplyResources(oForm, "$this");
                Assert.Equal(new Size(800, 600), oForm.ClientSize);
                Assert.NotNull(oForm.Icon);
            }
        }

        [Fact]
        public void DownloaderResourceString_FallsBackToEnglish()
        {
            VideoDownloader oDownloader = new VideoDownloader();
            // Both Public and NonPublic are given so the lookup finds the method whatever its
            // access; if it is not found, the test fails with a NullReferenceException at Invoke.
            MethodInfo oMethod = typeof(VideoDownloader).GetMethod("GetCultureSpecificResourceString",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            // CurrentUICulture belongs to the thread, so it is restored in finally; otherwise a
            // later test on the same thread would run under "de".
            CultureInfo oOldCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Only the neutral resources ship: a chosen language reads the English text.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                Assert.Equal("An error occurred while downloading the video.",
                    (string)oMethod.Invoke(oDownloader, new object[] { "VideoDownload_ErrorOccured" }));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = oOldCulture;
            }
        }
    }
}
