/*
 * Tests frmRegister against a licence server process. LicenceServerFixture is shared by the class
 * through IClassFixture. It builds stubs/LicenceServer with dotnet build into a temp folder,
 * starts it on a free loopback port and collects its standard output. Counting output lines that
 * start with "refused" tells how many keys reached it. RunWithRegisterForm points
 * Program.sLicenceServerUrl at a URL and opens frmMain and frmRegister in the test registry.
 * ClickRegisterNow types a key and returns the message boxes shown. The tests then check those
 * texts, the request count, and that the registered flag, window title and registry all stay
 * unregistered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// Builds stubs/LicenceServer and runs it on a free port on 127.0.0.1 for the class.
    /// </summary>
    public sealed class LicenceServerFixture : IDisposable
    {
        private readonly Process oProcess;
        /// <summary>
        /// Each fixture builds into its own temp folder, which Dispose deletes.
        /// </summary>
        private readonly string sOutput = Path.Combine(Path.GetTempPath(), "vg-licenceserver-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by OutputDataReceived on another thread and read only through the copy Lines
        /// returns; both sides lock this list.
        /// </summary>
        private readonly List<string> lstLines = new List<string>();

        public string Url { get; private set; }

        public LicenceServerFixture()
        {
            string sProject = Path.Combine(RepoRoot(), "stubs", "LicenceServer");
            // The build output is read to the end before WaitForExit, so a full redirected pipe
            // cannot stall the build.
            ProcessStartInfo oBuild = new ProcessStartInfo("dotnet", "build \"" + sProject + "\" -o \"" + sOutput + "\"");
            oBuild.UseShellExecute = false;
            oBuild.RedirectStandardOutput = true;
            using (Process oBuildProcess = Process.Start(oBuild))
            {
                string sBuildOutput = oBuildProcess.StandardOutput.ReadToEnd();
                oBuildProcess.WaitForExit();
                if (oBuildProcess.ExitCode != 0)
                {
                    throw new Exception("Building the licence server stand-in failed: " + sBuildOutput);
                }
            }

            // FreePort releases the port before returning, so the server can bind it.
            Url = "http://127.0.0.1:" + RegistrationTests.FreePort() + "/";
            string sExe = Path.Combine(sOutput, "LicenceServer.exe");
            // When the Mono runtime is present, the executable is started through mono; otherwise
            // it runs directly. The URL is passed as its only argument.
            ProcessStartInfo oInfo = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", "\"" + sExe + "\" " + Url)
                : new ProcessStartInfo(sExe, Url);
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardOutput = true;
            oProcess = Process.Start(oInfo);
            // Also stopped if the test host ends without disposing the fixture.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
            // The handler is attached before BeginOutputReadLine so no line is missed.
            oProcess.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null)
                {
                    lock (lstLines)
                    {
                        lstLines.Add(e.Data);
                    }
                }
            };
            oProcess.BeginOutputReadLine();
            // Polls every 100 ms, up to 300 times, for about 30 seconds in all, until the server
            // prints a line starting with "Listening on".
            for (int i = 0; i < 300 && !Lines().Any(s => s.StartsWith("Listening on")); i++)
            {
                Thread.Sleep(100);
            }
            if (!Lines().Any(s => s.StartsWith("Listening on")))
            {
                // Kills the process and removes the build folder before the constructor fails.
                Dispose();
                throw new Exception("The licence server stand-in did not start.");
            }
        }

        /// <summary>
        /// The number of keys the server has answered so far.
        /// </summary>
        public int RequestCount
        {
            // Derived by counting output lines that start with "refused".
            get { return Lines().Count(s => s.StartsWith("refused")); }
        }

        private List<string> Lines()
        {
            lock (lstLines)
            {
                // A copy is returned so callers can enumerate it while the handler keeps adding.
                return new List<string>(lstLines);
            }
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time; two levels above its
        /// folder is the repository root.
        /// </summary>
        private static string RepoRoot([CallerFilePath] string sThisFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sThisFile), "..", ".."));
        }

        public void Dispose()
        {
            try
            {
                if (oProcess != null && !oProcess.HasExited)
                {
                    oProcess.Kill();
                    // Waits up to five seconds for the process to exit, so its executable is
                    // released before the folder is deleted.
                    oProcess.WaitForExit(5000);
                }
                // Any exception is ignored, for example a folder already deleted by an earlier
                // Dispose.
                Directory.Delete(sOutput, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The fixture and its count are shared by every test in the class, so each test reads
    /// RequestCount before acting and compares against it afterwards.
    /// </summary>
    public class RegistrationTests : IClassFixture<LicenceServerFixture>
    {
        private const string sWellFormedKey = "VG7K2-M4P9Q-X3T8R-W6Y1Z-B5N2C-H8J4L-D";
        private readonly LicenceServerFixture oServer;

        public RegistrationTests(LicenceServerFixture oServer)
        {
            this.oServer = oServer;
        }

        [Fact]
        public void WellFormedKeyIsRefusedByTheStandInAndNothingIsSaved()
        {
            RunWithRegisterForm(oServer.Url, (oMain, oRegister) =>
            {
                int nDays = Program.nDaysRemaining;
                // Captured before the click, because earlier tests may already have sent keys.
                int nRequests = oServer.RequestCount;

                List<string> lstShown = ClickRegisterNow(oRegister, sWellFormedKey);

                // Exactly one request reached the server. The form then shows
                // Register_EnterKeyProper and leaves the days remaining unchanged.
                Assert.Equal(nRequests + 1, oServer.RequestCount);
                Assert.Equal(new[] { Properties.Resources.Register_EnterKeyProper }, lstShown);
                AssertStillUnregistered(oMain);
                Assert.Equal(nDays, Program.nDaysRemaining);
            });
        }

        [Fact]
        public void ShortKeyNeverReachesTheServerAndStoppedServerIsARefusal()
        {
            RunWithRegisterForm(oServer.Url, (oMain, oRegister) =>
            {
                int nRequests = oServer.RequestCount;
                // A short key shows the same message, but the request count does not change, so
                // frmRegister rejects it without contacting the server.
                List<string> lstShown = ClickRegisterNow(oRegister, "VG7K2-M4P9Q");
                Assert.Equal(new[] { Properties.Resources.Register_EnterKeyProper }, lstShown);
                Assert.Equal(nRequests, oServer.RequestCount);
                Assert.False(Program.bRegistered);
            });

            // A fresh free port with nothing listening: the connection fails and the form shows
            // Main_UnKnownError.
            RunWithRegisterForm("http://127.0.0.1:" + FreePort() + "/", (oMain, oRegister) =>
            {
                List<string> lstShown = ClickRegisterNow(oRegister, sWellFormedKey);
                Assert.Equal(new[] { Properties.Resources.Main_UnKnownError }, lstShown);
                AssertStillUnregistered(oMain);
            });
        }

        private static void AssertStillUnregistered(frmMain oMain)
        {
            Assert.False(Program.bRegistered);
            // The window title must still carry the unregistered text in parentheses.
            Assert.Contains("(" + Properties.Resources.Main_UnRegistered + ")", oMain.Text);
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation))
            {
                // Passes when the key is absent altogether, or when RegistrationKey is missing and
                // RegistrationStatus is 0, which is also the value read when it is missing.
                Assert.True(oKey == null || (oKey.GetValue("RegistrationKey") == null && Convert.ToInt32(oKey.GetValue("RegistrationStatus", 0)) == 0));
            }
        }

        private static void RunWithRegisterForm(string sServerUrl, Action<frmMain, frmRegister> oTest)
        {
            string sOldUrl = Program.sLicenceServerUrl;
            // The URL is static and shared, so it is restored in finally even when the test fails.
            Program.sLicenceServerUrl = sServerUrl;
            try
            {
                UiTest.InTestRegistry(sFolder =>
                {
                    // frmMain fills this shared list in its constructor; it holds one form's entries.
                    Program.oScheduleTypeDict.Clear();
                    // Both forms are disposed after the test body, still inside the test registry.
                    using (frmMain oMain = new frmMain())
                    using (frmRegister oRegister = new frmRegister())
                    {
                        oTest(oMain, oRegister);
                    }
                });
            }
            finally
            {
                Program.sLicenceServerUrl = sOldUrl;
            }
        }

        /// <summary>
        /// Types the key into frmRegister and clicks Register Now; returns the texts of the message
        /// boxes it shows.
        /// </summary>
        private static List<string> ClickRegisterNow(frmRegister oRegister, string sKey)
        {
            UiTest.Field<TextBox>(oRegister, "txtKey").Text = sKey;
            return UiTest.AnswerMessageBoxes(() => UiTest.Call(oRegister, "btnRegisterNow_Click", oRegister, EventArgs.Empty));
        }

        internal static int FreePort()
        {
            // Port 0 lets the system choose. Stopping the probe releases the port, so the number
            // was free when it is returned.
            TcpListener oProbe = new TcpListener(IPAddress.Loopback, 0);
            oProbe.Start();
            int nPort = ((IPEndPoint)oProbe.LocalEndpoint).Port;
            oProbe.Stop();
            return nPort;
        }
    }
}
