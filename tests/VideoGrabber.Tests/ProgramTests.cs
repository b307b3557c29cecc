/*
 * Tests static members of Program and cErrorLog against a real temp folder, the registry and the
 * log file. The first test checks how GetUniqueFileName numbers past files that already exist. The
 * second round-trips every setting through SaveSettings and ReadSettings inside
 * UiTest.InTestRegistry, and restores the static fields afterwards. The third checks that a log
 * line carries the date, class and method, and that DisableLogging stops later writes.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace VideoGrabber.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void GetUniqueFileNameNumbersPastExistingFiles()
        {
            // A GUID in the name keeps the folder apart from other runs; finally deletes it with
            // its contents.
            string sFolder = Path.Combine(Path.GetTempPath(), "vg-unique-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            try
            {
                string sFile = Path.Combine(sFolder, "My Clip_hd720.mp4");
                // While no file exists, the path comes back unchanged.
                Assert.Equal(sFile, Program.GetUniqueFileName(sFile));

                File.WriteAllText(sFile, "x");
                // Once the file exists, " (1)" is inserted before the extension. The result is the
                // same here when the title "My Clip" is passed as a second argument.
                Assert.Equal(Path.Combine(sFolder, "My Clip_hd720 (1).mp4"), Program.GetUniqueFileName(sFile, "My Clip"));

                File.WriteAllText(Path.Combine(sFolder, "My Clip_hd720 (1).mp4"), "x");
                // With both the plain name and (1) taken, the next free number is 2.
                Assert.Equal(Path.Combine(sFolder, "My Clip_hd720 (2).mp4"), Program.GetUniqueFileName(sFile));
            }
            finally
            {
                Directory.Delete(sFolder, true);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBackThroughTheRegistry()
        {
            // These settings are static and shared by every test, so they are saved here and
            // restored in finally.
            bool bOldProxy = Program.bUseProxy, bOldShow = Program.ShowDownloadComplete;
            string sOldAddress = Program.sAddress, sOldQuality = Program.sQuality, sOldLanguage = Program.sLanguageCode;
            int nOldPort = Program.nPort, nOldMax = Program.nMaxActiveDownload, nOldHistory = Program.nMaxHistoryCount;
            try
            {
                UiTest.InTestRegistry(sFolder =>
                {
                    Program.bUseProxy = true;
                    Program.sAddress = "127.0.0.1";
                    Program.nPort = 8118;
                    Program.nMaxActiveDownload = 3;
                    Program.sQuality = "HD 720";
                    Program.nMaxHistoryCount = 25;
                    Program.ShowDownloadComplete = false;

                    // The language menu writes its choice itself (frmMain.SaveLanguagueSettings),
                    // and a later Settings save keeps it.
                    Program.sLanguageCode = "en";
                    // Writes "de" under Software plus sRegistrySubLocation, as the language menu
                    // does, while the field holds "en". The later assert that ReadSettings yields
                    // "de" shows that SaveSettings kept the stored language.
                    using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey(Program.sRegistrySubLocation))
                    {
                        oKey.SetValue("Language", "de");
                    }
                    Assert.True(Program.SaveSettings());

                    // Every field is changed before ReadSettings, so each assert below can only
                    // pass on a value read back from the registry. sLocation is expected to come
                    // back as the folder InTestRegistry supplied.
                    Program.sLocation = "elsewhere";
                    Program.bUseProxy = false;
                    Program.sAddress = string.Empty;
                    Program.nPort = 0;
                    Program.nMaxActiveDownload = 5;
                    Program.sQuality = "Best Available";
                    Program.nMaxHistoryCount = 100;
                    Program.ShowDownloadComplete = true;

                    Program.ReadSettings();

                    Assert.Equal(sFolder, Program.sLocation);
                    Assert.True(Program.bUseProxy);
                    Assert.Equal("127.0.0.1", Program.sAddress);
                    Assert.Equal(8118, Program.nPort);
                    Assert.Equal(3, Program.nMaxActiveDownload);
                    Assert.Equal("HD 720", Program.sQuality);
                    Assert.Equal(25, Program.nMaxHistoryCount);
                    Assert.False(Program.ShowDownloadComplete);
                    Assert.Equal("de", Program.sLanguageCode);
                });
            }
            finally
            {
                Program.bUseProxy = bOldProxy;
                Program.ShowDownloadComplete = bOldShow;
                Program.sAddress = sOldAddress;
                Program.sQuality = sOldQuality;
                Program.sLanguageCode = sOldLanguage;
                Program.nPort = nOldPort;
                Program.nMaxActiveDownload = nOldMax;
                Program.nMaxHistoryCount = nOldHistory;
            }
        }

        [Fact]
        public void ErrorLogAppendsADatedLineUnlessDisabled()
        {
            string sMarker = Guid.NewGuid().ToString("N");
            // Writes go to the shared file at cErrorLog.LogFilePath; the GUID marker lets the test
            // find its own lines among older ones.
            cErrorLog oLog = new cErrorLog();
            oLog.ClassName = "ProgramTests";
            oLog.Write("Method1", "written " + sMarker);
            // Logging is disabled after the first write, so the second Write must leave no line.
            oLog.DisableLogging = true;
            oLog.Write("Method2", "not written " + sMarker);

            string[] sLines = File.ReadAllLines(cErrorLog.LogFilePath);
            // The line for "not written" also contains "written " plus the marker, so it is
            // excluded to find the first write's line.
            string sLine = Array.Find(sLines, s => s.Contains("written " + sMarker) && !s.Contains("not written"));
            Assert.NotNull(sLine);
            // The line starts with today's date as yyyy-MM-dd and holds the class and method
            // separated by a tab.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), sLine);
            Assert.Contains("ProgramTests\tMethod1", sLine);
            Assert.DoesNotContain(sLines, s => s.Contains("not written " + sMarker));
        }
    }
}
