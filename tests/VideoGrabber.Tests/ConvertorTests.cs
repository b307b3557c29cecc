/*
 * These tests run cVideoConvertor end to end against real ffmpeg and ffprobe processes, which Run
 * starts by bare name, so both must be found on the path. MakeClip generates a test-pattern video
 * with a sine tone in a folder that belongs to this instance. NewConvertor sets up the convertor,
 * collects its ProgressChanged events and ties ProcessExited to a ManualResetEvent. Each test
 * waits on that event before reading ProgressState and the collected events. Output files are
 * checked through ffprobe's per-stream lines. xUnit makes a new instance for each test, so each
 * test gets its own folder, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using WindowsFormsApplication1;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// cVideoConvertor set up the way frmMain sets it up for a download, run on clips that ffmpeg
    /// makes in a temp folder.
    /// </summary>
    public class ConvertorTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each instance gets its own folder
        /// name.
        /// </summary>
        private readonly string sDir = Path.Combine(Path.GetTempPath(), "vg_conv_" + Guid.NewGuid().ToString("N"));

        public ConvertorTests()
        {
            Directory.CreateDirectory(sDir);
        }

        public void Dispose()
        {
            // Any failure to delete is ignored, so a file still held open does not fail the test.
            try { Directory.Delete(sDir, true); } catch { }
        }

        private static string Run(string sExe, string sArgs)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo(sExe, sArgs) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process oProcess = Process.Start(oInfo))
            {
                // Stderr is drained in the background while stdout is read to the end. ffmpeg
                // writes its log to stderr, and if nothing read that pipe, a full buffer would
                // stall the child and the stdout read would never finish.
                oProcess.StandardError.ReadToEndAsync();
                string sOut = oProcess.StandardOutput.ReadToEnd();
                // The exit code is not checked; callers judge success by File.Exists or by
                // ffprobe's output.
                oProcess.WaitForExit();
                return sOut;
            }
        }

        private string MakeClip(int nSeconds)
        {
            string sClip = Path.Combine(sDir, "clip.mp4");
            // Both inputs come from lavfi: a 320x240, 25 fps test pattern and a 440 Hz tone. Here
            // -t follows the last input, so it caps the output at nSeconds. -y overwrites an
            // earlier clip.mp4, and -nostdin keeps ffmpeg from reading the console.
            Run("ffmpeg", "-nostdin -y -f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine=frequency=440 -t " + nSeconds
                + " -c:v mpeg4 -c:a aac -shortest \"" + sClip + "\"");
            Assert.True(File.Exists(sClip));
            return sClip;
        }

        private static string Probe(string sFile)
        {
            // csv=p=0 prints one line per stream, with its values joined by commas and no section
            // name; an audio stream gives only its codec and type, as in "mp3,audio". Trim drops
            // the trailing newline.
            return Run("ffprobe", "-v error -show_entries stream=codec_name,codec_type,width,height -of csv=p=0 \"" + sFile + "\"").Trim();
        }

        // As frmMain builds it: the resolution is the combo's text, and index 0 (same as
        // original) with a real format means the size is kept.
        private cVideoConvertor NewConvertor(eConversonFormat oFormat, string sResolution, bool bDoNotChangeResolution,
            List<ProgressEventArgs> lstEvents, ManualResetEvent oExited)
        {
            cVideoConvertor oConvertor = new cVideoConvertor();
            oConvertor.UniqueID = "1";
            oConvertor.DestinationPath = sDir;
            oConvertor.SelectedConversionFormat = oFormat;
            oConvertor.SelectedResolution = sResolution;
            oConvertor.FFMpegPath = Program.sFFMPEGPath;
            oConvertor.DoNotChangeFormat = false;
            oConvertor.DoNotChangeResolution = bDoNotChangeResolution;
            // The list is locked on each add and again in the cancel test's polling loop, which
            // reads it while the conversion is still running.
            oConvertor.ProgressChanged += (sender, e) => { lock (lstEvents) { lstEvents.Add(e); } };
            // ProcessExited is the end signal that all three tests wait on: after success, after
            // an error and after a stop.
            oConvertor.ProcessExited += (sender) => oExited.Set();
            return oConvertor;
        }

        [Fact]
        public void ConvertsDownloadToMp3AndTo3gpAtPickedResolution()
        {
            string sClip = MakeClip(3);

            List<ProgressEventArgs> lstEvents = new List<ProgressEventArgs>();
            ManualResetEvent oExited = new ManualResetEvent(false);
            // Audio-only output with the size left alone, so ffprobe should list a single mp3
            // stream.
            cVideoConvertor oConvertor = NewConvertor(eConversonFormat.eMP3, "Same as original", true, lstEvents, oExited);
            oConvertor.SelectedFileFullPath = sClip;
            oConvertor.StartVideoConversion();
            Assert.True(oExited.WaitOne(60000));
            Assert.Equal(eProgressState.eCompleted, oConvertor.ProgressState);
            Assert.Contains(lstEvents, e => e.ProgressState == eProgressState.eProgress);
            Assert.Equal(eProgressState.eCompleted, lstEvents.Last().ProgressState);
            // The output keeps the input's base name and folder and takes the format's extension:
            // clip.mp4 becomes clip.mp3.
            Assert.Equal("mp3,audio", Probe(Path.Combine(sDir, "clip.mp3")));

            lstEvents = new List<ProgressEventArgs>();
            oExited = new ManualResetEvent(false);
            // The same clip is scaled from 320x240 to 352x240, and the probe must show both a
            // video and an audio stream.
            oConvertor = NewConvertor(eConversonFormat.e3gp, "352x240", false, lstEvents, oExited);
            oConvertor.SelectedFileFullPath = sClip;
            oConvertor.StartVideoConversion();
            Assert.True(oExited.WaitOne(60000));
            Assert.Equal(eProgressState.eCompleted, oConvertor.ProgressState);
            // Unlike the mp3 run, this one needs a progress event with a value above 0.
            Assert.Contains(lstEvents, e => e.ProgressState == eProgressState.eProgress && e.Progress > 0);
            Assert.Equal(eProgressState.eCompleted, lstEvents.Last().ProgressState);
            string sProbe = Probe(Path.Combine(sDir, "clip.3gp"));
            Assert.Contains("video,352,240", sProbe);
            Assert.Contains("audio", sProbe);
        }

        [Fact]
        public void MissingInputEndsInErrorWithText()
        {
            List<ProgressEventArgs> lstEvents = new List<ProgressEventArgs>();
            ManualResetEvent oExited = new ManualResetEvent(false);
            cVideoConvertor oConvertor = NewConvertor(eConversonFormat.eAVI, "640x480", false, lstEvents, oExited);
            // No clip is made, so ffmpeg is given an input that does not exist.
            oConvertor.SelectedFileFullPath = Path.Combine(sDir, "missing.mp4");
            oConvertor.StartVideoConversion();
            Assert.True(oExited.WaitOne(60000));
            Assert.Equal(eProgressState.eError, oConvertor.ProgressState);
            ProgressEventArgs oLast = lstEvents.Last();
            Assert.Equal(eProgressState.eError, oLast.ProgressState);
            Assert.False(string.IsNullOrEmpty(oLast.ErrorText));
            // frmMain shows the convertor's Status for a failed conversion.
            Assert.Equal(oLast.ErrorText, oConvertor.Status);
        }

        [Fact]
        public void CancelStopsConversionAndLeavesNoOutput()
        {
            // A 30-second clip keeps the conversion busy long enough to be stopped.
            string sClip = MakeClip(30);
            List<ProgressEventArgs> lstEvents = new List<ProgressEventArgs>();
            ManualResetEvent oExited = new ManualResetEvent(false);
            // H.264 at 1920x1080 takes far longer than the wait below, so only a kill ends it in time.
            cVideoConvertor oConvertor = NewConvertor(eConversonFormat.eAndroid, "1920x1080", false, lstEvents, oExited);
            oConvertor.SelectedFileFullPath = sClip;
            oConvertor.StartVideoConversion();
            // The Stop button sets Cancel while the conversion runs.
            for (int i = 0; i < 300 && !oExited.WaitOne(0); i++)
            {
                lock (lstEvents)
                {
                    if (lstEvents.Count > 0)
                    {
                        break;
                    }
                }
                Thread.Sleep(50);
            }
            oConvertor.Cancel = true;
            // The run has 3 s to exit once Cancel is set.
            Assert.True(oExited.WaitOne(3000));
            Assert.Equal(eProgressState.eStopped, oConvertor.ProgressState);
            Assert.Equal(eProgressState.eStopped, lstEvents.Last().ProgressState);
            // The name checked is clip (1).mp4, because clip.mp4 is the input itself and remains.
            Assert.False(File.Exists(Path.Combine(sDir, "clip (1).mp4")));
        }
    }
}
