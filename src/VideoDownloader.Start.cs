/*
 * Picks a video stream URL and a matching audio stream from tables of available formats for a
 * chosen resolution, then starts the transfer on a background thread. The four selection methods
 * share one pattern: they turn the best-available choice into the highest listed resolution, keep
 * one URL per container type, pick by the fixed order mp4, m4v, flv, webm, 3gp, and when the
 * chosen row is marked adaptive they pick an audio row by descending bitrate. Results leave
 * through the return value, the ref arguments and instance fields such as m_AdaptiveFmt,
 * m_AudioDownloadUrl, sAudioFileType and sCombinedFileType. StartFileDownload clears the control
 * flags, saves details and calls Start. Start works out a resume offset from the existing file's
 * length and hands URL, path and offset to DoWork on a background thread. StartYoutube does the
 * same for DoWorkYoutubeWithThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Data;
using System.Security.Principal;
using Microsoft.Win32;
using System.Threading;
using Microsoft.Win32.TaskScheduler;
using System.Management;
using System.Windows.Forms;
using System.Web;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Returns the chosen video URL and sets sType to its extension with a leading dot, for
        /// example ".mp4". It also sets m_AdaptiveFmt, and for adaptive rows it sets
        /// m_AudioDownloadUrl and sAudioFileType from oAudioTable. Column 0 of a video row is read
        /// as the URL, column 1 as the type, column 2 as the resolution label and column 4 as the
        /// adaptive flag. When no row matches, the result is empty, and sType and m_AdaptiveFmt
        /// keep the values they held before the call.
        /// </summary>
        String GetDownloadUrl(DataTable oTable, String sSelectedValue, ref String sType)
        {
            string sDownloadUrl = string.Empty;

            try
            {
                string sMP4 = string.Empty, sFlv = string.Empty, sWebm = string.Empty, sM4v = string.Empty, sMov = string.Empty, sThreegp = string.Empty;
                bool bIsMP4 = false, bIsFlv = false, bIsWebm = false, bIsM4v = false, bIsThreegp = false, bIsMov = false;
                String sSelectedTemp = sSelectedValue;

                // The input is lowercased before the comparison, so this branch matches only if
                // sBestAvailable holds its text in lowercase.
                if (sSelectedTemp.ToLower() == sBestAvailable)
                {
                    // The filter drops rows whose numeric resolution is zero or less, and the sort
                    // puts the largest first. For rows numbered 1080, 720 and 360, the 1080 row is
                    // first, and its column 2 label becomes the resolution to match.
                    var oTemp = oTable.Select("VideoResolutionNumber >0", "VideoResolutionNumber desc");
                    if (oTemp != null)
                    {
                        // If no row has a positive resolution number, sSelectedTemp keeps the
                        // best-available text, and the VideoResolution filter below is run with
                        // that text.
                        if (oTemp.Length > 0)
                        {
                            sSelectedTemp = oTemp[0].ItemArray[2].ToString();
                        }
                    }
                }

                // Doubling each single quote escapes it inside the DataTable filter literal, so a
                // label such as 720'p becomes '720''p'. When several rows share a container type,
                // each one overwrites the last, so the last matching row of each type wins.
                foreach (var dr in oTable.Select("VideoResolution='" + sSelectedTemp.Replace("'", "''") + "'"))
                {
                    // The type is compared in lowercase against each known subtype name, with and
                    // without the "x-" prefix. Rows of any other type are skipped.
                    if (dr.ItemArray[1].ToString().ToLower() == "mp4")
                    {
                        sMP4 = dr.ItemArray[0].ToString();
                        // A value that Convert.ToBoolean cannot convert throws here, and control
                        // goes to the catch block with sDownloadUrl still empty.
                        if (dr.ItemArray[4] != null)
                            bIsMP4 = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-flv" || dr.ItemArray[1].ToString().ToLower() == "flv")
                    {
                        sFlv = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsFlv = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-3gp" || dr.ItemArray[1].ToString().ToLower() == "3gp" || dr.ItemArray[1].ToString().ToLower() == "x-3gpp" || dr.ItemArray[1].ToString().ToLower() == "3gpp")
                    {
                        sThreegp = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsThreegp = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "webm")
                    {
                        sWebm = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsWebm = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-m4v" || dr.ItemArray[1].ToString().ToLower() == "m4v")
                    {
                        sM4v = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsM4v = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-mov" || dr.ItemArray[1].ToString().ToLower() == "mov")
                    {
                        sMov = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsMov = Convert.ToBoolean(dr.ItemArray[4]);

                    }
                }

                // The first non-empty container wins in this order: mp4, m4v, flv, webm, 3gp. For
                // example, if both an mp4 and a webm row exist at 720, the mp4 URL is returned
                // with sType ".mp4", and the mp4 row's adaptive flag decides whether audio is
                // looked up.
                if (!String.IsNullOrEmpty(sMP4))
                {
                    sDownloadUrl = sMP4;
                    sType = ".mp4";
                    m_AdaptiveFmt = bIsMP4;
                }
                else if (!String.IsNullOrEmpty(sM4v))
                {
                    sDownloadUrl = sM4v;
                    sType = ".m4v";
                    m_AdaptiveFmt = bIsM4v;
                }
                else if (!String.IsNullOrEmpty(sFlv))
                {
                    sDownloadUrl = sFlv;
                    sType = ".flv";
                    m_AdaptiveFmt = bIsFlv;
                }
                else if (!String.IsNullOrEmpty(sWebm))
                {
                    sDownloadUrl = sWebm;
                    sType = ".webm";
                    m_AdaptiveFmt = bIsWebm;
                }
                else if (!String.IsNullOrEmpty(sThreegp))
                {
                    sDownloadUrl = sThreegp;
                    sType = ".3gp";
                    m_AdaptiveFmt = bIsThreegp;
                }

                // An adaptive row holds video only, so a separate audio stream is chosen. Each
                // query sorts by bitrate, highest first, and the chain relaxes its conditions one
                // step at a time until some row is found.
                if (m_AdaptiveFmt)
                {
                    DataRow[] drAudiotemp;

                    if (sType == ".webm")
                    {
                        // For webm video, a webm audio row flagged Default=1 is preferred. Then
                        // any webm audio is tried, then any default audio, then any audio with a
                        // positive bitrate.
                        drAudiotemp = oAudioTable.Select("Bitrate >0 and AudioType='webm' and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAudioTable.Select("Bitrate >0 and AudioType='webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAudioTable.Select("Bitrate >0 and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }
                    else
                    {
                        // For every other container, the same four-step fallback is used, but it
                        // first prefers audio whose type is not webm.
                        drAudiotemp = oAudioTable.Select("Bitrate >0 and AudioType<>'webm' and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAudioTable.Select("Bitrate >0 and AudioType<>'webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAudioTable.Select("Bitrate >0 and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }

                    if (drAudiotemp != null)
                    {
                        if (drAudiotemp.Length > 0)
                        {
                            // Column 0 of the top audio row is its URL and column 1 its type.
                            // Because of the sort, the top row has the highest bitrate among the
                            // rows that qualified.
                            m_AudioDownloadUrl = drAudiotemp[0].ItemArray[0].ToString();
                            sAudioFileType = drAudiotemp[0].ItemArray[1].ToString();
                            // A leading dot is added so the type can be compared with sType. For
                            // example, "m4a" becomes ".m4a".
                            if (!sAudioFileType.StartsWith("."))
                            {
                                sAudioFileType = "." + sAudioFileType;
                            }

                            // When the audio extension differs from the video extension, as with
                            // ".m4a" against ".mp4", the combined output type is set to ".mkv".
                            // When they match, sCombinedFileType is left as it was.
                            if (sType != sAudioFileType)
                            {
                                sCombinedFileType = ".mkv";
                            }
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                // The error is logged and then reported through DownloadErrorHandler. The method
                // still returns whatever sDownloadUrl held when the exception was thrown.
                oErrorLog.Write("GetDownloadUrl", oException.Message);
                DownloadErrorHandler(this, oException);
            }

            return sDownloadUrl;
        }

        /// <summary>
        /// Works like GetDownloadUrl, but the video and audio tables are passed in rather than read
        /// from fields. It still writes the shared fields m_AdaptiveFmt, m_AudioDownloadUrl,
        /// sAudioFileType and sCombinedFileType, so calls on more than one thread write the same
        /// fields.
        /// </summary>
        String GetDownloadUrlForThread(DataTable oTempTable, DataTable oTempAudioTable, String sSelectedValue, ref String sType)
        {
            string sDownloadUrl = string.Empty;

            try
            {
                string sMP4 = string.Empty, sFlv = string.Empty, sWebm = string.Empty, sM4v = string.Empty, sMov = string.Empty, sThreegp = string.Empty;
                bool bIsMP4 = false, bIsFlv = false, bIsWebm = false, bIsM4v = false, bIsThreegp = false, bIsMov = false;
                String sSelectedTemp = sSelectedValue;

                // The best-available choice becomes the label in column 2 of the highest-numbered
                // resolution row in the table passed in.
                if (sSelectedTemp.ToLower() == sBestAvailable)
                {
                    var oTemp = oTempTable.Select("VideoResolutionNumber >0", "VideoResolutionNumber desc");
                    if (oTemp != null)
                    {
                        if (oTemp.Length > 0)
                        {
                            sSelectedTemp = oTemp[0].ItemArray[2].ToString();
                        }
                    }
                }

                // Quotes are escaped for the filter expression. When several rows share a
                // container, the last one found supplies the URL and the flag.
                foreach (var dr in oTempTable.Select("VideoResolution='" + sSelectedTemp.Replace("'", "''") + "'"))
                {
                    if (dr.ItemArray[1].ToString().ToLower() == "mp4")
                    {
                        sMP4 = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsMP4 = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-flv" || dr.ItemArray[1].ToString().ToLower() == "flv")
                    {
                        sFlv = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsFlv = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-3gp" || dr.ItemArray[1].ToString().ToLower() == "3gp" || dr.ItemArray[1].ToString().ToLower() == "x-3gpp" || dr.ItemArray[1].ToString().ToLower() == "3gpp")
                    {
                        sThreegp = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsThreegp = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "webm")
                    {
                        sWebm = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsWebm = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-m4v" || dr.ItemArray[1].ToString().ToLower() == "m4v")
                    {
                        sM4v = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsM4v = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-mov" || dr.ItemArray[1].ToString().ToLower() == "mov")
                    {
                        sMov = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsMov = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                }

                // The choice follows the same order as GetDownloadUrl: mp4, m4v, flv, webm, 3gp.
                // Without a match, sType and m_AdaptiveFmt stay unchanged.
                if (!String.IsNullOrEmpty(sMP4))
                {
                    sDownloadUrl = sMP4;
                    sType = ".mp4";
                    m_AdaptiveFmt = bIsMP4;
                }
                else if (!String.IsNullOrEmpty(sM4v))
                {
                    sDownloadUrl = sM4v;
                    sType = ".m4v";
                    m_AdaptiveFmt = bIsM4v;
                }
                else if (!String.IsNullOrEmpty(sFlv))
                {
                    sDownloadUrl = sFlv;
                    sType = ".flv";
                    m_AdaptiveFmt = bIsFlv;
                }
                else if (!String.IsNullOrEmpty(sWebm))
                {
                    sDownloadUrl = sWebm;
                    sType = ".webm";
                    m_AdaptiveFmt = bIsWebm;
                }
                else if (!String.IsNullOrEmpty(sThreegp))
                {
                    sDownloadUrl = sThreegp;
                    sType = ".3gp";
                    m_AdaptiveFmt = bIsThreegp;
                }

                // Audio is drawn from oTempAudioTable with the same four-step fallback, ordered by
                // bitrate.
                if (m_AdaptiveFmt)
                {
                    DataRow[] drAudiotemp;

                    if (sType == ".webm")
                    {
                        drAudiotemp = oTempAudioTable.Select("Bitrate >0 and AudioType='webm' and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oTempAudioTable.Select("Bitrate >0 and AudioType='webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oTempAudioTable.Select("Bitrate >0 and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oTempAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }
                    else
                    {
                        drAudiotemp = oTempAudioTable.Select("Bitrate >0 and AudioType<>'webm' and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oTempAudioTable.Select("Bitrate >0 and AudioType<>'webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oTempAudioTable.Select("Bitrate >0 and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oTempAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }

                    if (drAudiotemp != null)
                    {
                        if (drAudiotemp.Length > 0)
                        {
                            m_AudioDownloadUrl = drAudiotemp[0].ItemArray[0].ToString();
                            sAudioFileType = drAudiotemp[0].ItemArray[1].ToString();
                            // The dot is added so the audio type can be compared with sType. A
                            // mismatch sets ".mkv" as the combined type.
                            if (!sAudioFileType.StartsWith("."))
                            {
                                sAudioFileType = "." + sAudioFileType;
                            }

                            if (sType != sAudioFileType)
                            {
                                sCombinedFileType = ".mkv";
                            }
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                // The error is logged under this method's own name and reported through
                // DownloadErrorHandler. The return value may be empty or partly set.
                oErrorLog.Write("GetDownloadUrlForThread", oException.Message);
                DownloadErrorHandler(this, oException);
            }

            return sDownloadUrl;
        }

        /// <summary>
        /// Chooses the video URL in the same way as GetDownloadUrl and sets m_AdaptiveFmt. For
        /// adaptive rows it fills only m_AlternateAudioDownloadUrl, taken from
        /// oAlternateAudioTable. It does not change sAudioFileType or sCombinedFileType.
        /// </summary>
        String GetAlternateDownloadUrl(DataTable oTable, String sSelectedValue, ref String sType)
        {
            string sDownloadUrl = string.Empty;
            try
            {
                string sMP4 = string.Empty, sFlv = string.Empty, sWebm = string.Empty, sM4v = string.Empty, sMov = string.Empty, sThreegp = string.Empty;
                bool bIsMP4 = false, bIsFlv = false, bIsWebm = false, bIsM4v = false, bIsThreegp = false, bIsMov = false;
                String sSelectedTemp = sSelectedValue;

                if (sSelectedTemp.ToLower() == sBestAvailable)
                {
                    var oTemp = oTable.Select("VideoResolutionNumber >0", "VideoResolutionNumber desc");
                    if (oTemp != null)
                    {
                        if (oTemp.Length > 0)
                        {
                            sSelectedTemp = oTemp[0].ItemArray[2].ToString();
                        }
                    }
                }

                foreach (var dr in oTable.Select("VideoResolution='" + sSelectedTemp.Replace("'", "''") + "'"))
                {
                    if (dr.ItemArray[1].ToString().ToLower() == "mp4")
                    {
                        sMP4 = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsMP4 = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-flv" || dr.ItemArray[1].ToString().ToLower() == "flv")
                    {
                        sFlv = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsFlv = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-3gp" || dr.ItemArray[1].ToString().ToLower() == "3gp" || dr.ItemArray[1].ToString().ToLower() == "x-3gpp" || dr.ItemArray[1].ToString().ToLower() == "3gpp")
                    {
                        sThreegp = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsThreegp = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "webm")
                    {
                        sWebm = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsWebm = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-m4v" || dr.ItemArray[1].ToString().ToLower() == "m4v")
                    {
                        sM4v = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsM4v = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-mov" || dr.ItemArray[1].ToString().ToLower() == "mov")
                    {
                        sMov = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            bIsMov = Convert.ToBoolean(dr.ItemArray[4]);
                    }
                }

                // The choice runs in the same order: mp4, m4v, flv, webm, 3gp. sType receives the
                // extension of the chosen container.
                if (!String.IsNullOrEmpty(sMP4))
                {
                    sDownloadUrl = sMP4;
                    sType = ".mp4";
                    m_AdaptiveFmt = bIsMP4;
                }
                else if (!String.IsNullOrEmpty(sM4v))
                {
                    sDownloadUrl = sM4v;
                    sType = ".m4v";
                    m_AdaptiveFmt = bIsM4v;
                }
                else if (!String.IsNullOrEmpty(sFlv))
                {
                    sDownloadUrl = sFlv;
                    sType = ".flv";
                    m_AdaptiveFmt = bIsFlv;
                }
                else if (!String.IsNullOrEmpty(sWebm))
                {
                    sDownloadUrl = sWebm;
                    sType = ".webm";
                    m_AdaptiveFmt = bIsWebm;
                }
                else if (!String.IsNullOrEmpty(sThreegp))
                {
                    sDownloadUrl = sThreegp;
                    sType = ".3gp";
                    m_AdaptiveFmt = bIsThreegp;
                }

                // This is the same four-step audio fallback as in GetDownloadUrl, run against
                // oAlternateAudioTable.
                if (m_AdaptiveFmt)
                {
                    DataRow[] drAudiotemp;

                    if (sType == ".webm")
                    {
                        drAudiotemp = oAlternateAudioTable.Select("Bitrate >0 and AudioType='webm' and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAlternateAudioTable.Select("Bitrate >0 and AudioType='webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAlternateAudioTable.Select("Bitrate >0 and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAlternateAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }
                    else
                    {
                        drAudiotemp = oAlternateAudioTable.Select("Bitrate >0 and AudioType<>'webm' and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAlternateAudioTable.Select("Bitrate >0 and AudioType<>'webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAlternateAudioTable.Select("Bitrate >0 and Default=1", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oAlternateAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }

                    if (drAudiotemp != null)
                    {
                        if (drAudiotemp.Length > 0)
                        {
                            // Only the URL from column 0 of the top row is kept, that is, the
                            // highest-bitrate row that qualified.
                            m_AlternateAudioDownloadUrl = drAudiotemp[0].ItemArray[0].ToString();
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("GetAlternateDownloadUrl", oException.Message);
                DownloadErrorHandler(this, oException);
            }

            return sDownloadUrl;
        }

        /// <summary>
        /// Chooses a video URL and also returns the chosen row's tag id, taken from column 4 as a
        /// string, and a counter, taken from column 5 as an Int32, through the ref arguments. These
        /// are set only when some container matched. Unlike the other selectors, 3gp rows are
        /// neither collected nor chosen, and m_AdaptiveFmt is read rather than set.
        /// </summary>
        String GetDashmpdDownloadUrl(DataTable oTable, String sSelectedValue, ref String sType, ref String sTagId, ref int nLastCounter)
        {
            string sDownloadUrl = string.Empty;
            try
            {
                string sMP4 = string.Empty, sFlv = string.Empty, sWebm = string.Empty, sM4v = string.Empty, sMov = string.Empty, sThreegp = string.Empty;
                string sTagIdMP4 = string.Empty, sTagIdFlv = string.Empty, sTagIdWebm = string.Empty, sTagIdM4v = string.Empty, sTagIdMov = string.Empty, sTagIdThreegp = string.Empty;
                int nLastCounterMP4 = 0, nLastCounterFlv = 0, nLastCounterWebm = 0, nLastCounterM4v = 0, nLastCounterMov = 0, nLastCounterThreegp = 0;
                String sSelectedTemp = sSelectedValue;

                if (sSelectedTemp.ToLower() == sBestAvailable)
                {
                    var oTemp = oTable.Select("VideoResolutionNumber >0", "VideoResolutionNumber desc");
                    if (oTemp != null)
                    {
                        if (oTemp.Length > 0)
                        {
                            sSelectedTemp = oTemp[0].ItemArray[2].ToString();
                        }
                    }
                    oTemp = null;
                }

                // Quotes are escaped for the filter literal. When several rows share a container,
                // the last one overwrites the URL, tag id and counter.
                foreach (var dr in oTable.Select("VideoResolution='" + sSelectedTemp.Replace("'", "''") + "'"))
                {
                    if (dr.ItemArray[1].ToString().ToLower() == "mp4")
                    {
                        sMP4 = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            sTagIdMP4 = Convert.ToString(dr.ItemArray[4]);
                        // Convert.ToInt32 throws on a value it cannot convert, which sends control
                        // to the catch block.
                        if (dr.ItemArray[5] != null)
                            nLastCounterMP4 = Convert.ToInt32(dr.ItemArray[5]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-flv" || dr.ItemArray[1].ToString().ToLower() == "flv")
                    {
                        sFlv = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            sTagIdFlv = Convert.ToString(dr.ItemArray[4]);
                        if (dr.ItemArray[5] != null)
                            nLastCounterFlv = Convert.ToInt32(dr.ItemArray[5]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "webm")
                    {
                        sWebm = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            sTagIdWebm = Convert.ToString(dr.ItemArray[4]);
                        if (dr.ItemArray[5] != null)
                            nLastCounterWebm = Convert.ToInt32(dr.ItemArray[5]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-m4v" || dr.ItemArray[1].ToString().ToLower() == "m4v")
                    {
                        sM4v = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            sTagIdM4v = Convert.ToString(dr.ItemArray[4]);
                        if (dr.ItemArray[5] != null)
                            nLastCounterM4v = Convert.ToInt32(dr.ItemArray[5]);
                    }
                    else if (dr.ItemArray[1].ToString().ToLower() == "x-mov" || dr.ItemArray[1].ToString().ToLower() == "mov")
                    {
                        sMov = dr.ItemArray[0].ToString();
                        if (dr.ItemArray[4] != null)
                            sTagIdMov = Convert.ToString(dr.ItemArray[4]);
                        if (dr.ItemArray[5] != null)
                            nLastCounterMov = Convert.ToInt32(dr.ItemArray[5]);
                    }
                }

                // The order is mp4, m4v, flv, webm. When no match is found, sType, sTagId and
                // nLastCounter keep the caller's values.
                if (!String.IsNullOrEmpty(sMP4))
                {
                    sDownloadUrl = sMP4;
                    sType = ".mp4";
                    sTagId = sTagIdMP4;
                    nLastCounter = nLastCounterMP4;
                }
                else if (!String.IsNullOrEmpty(sM4v))
                {
                    sDownloadUrl = sM4v;
                    sType = ".m4v";
                    sTagId = sTagIdM4v;
                    nLastCounter = nLastCounterM4v;
                }
                else if (!String.IsNullOrEmpty(sFlv))
                {
                    sDownloadUrl = sFlv;
                    sType = ".flv";
                    sTagId = sTagIdFlv;
                    nLastCounter = nLastCounterFlv;
                }
                else if (!String.IsNullOrEmpty(sWebm))
                {
                    sDownloadUrl = sWebm;
                    sType = ".webm";
                    sTagId = sTagIdWebm;
                    nLastCounter = nLastCounterWebm;
                }

                // m_AdaptiveFmt is not assigned in this method, so whether audio is looked up
                // depends on the value left by an earlier call or setter.
                if (m_AdaptiveFmt)
                {
                    DataRow[] drAudiotemp;

                    // The audio fallback here has two steps and does not check the Default flag.
                    // It prefers an audio type that matches webm or non-webm video, then falls
                    // back to any row with a positive bitrate, highest first.
                    if (sType == ".webm")
                    {
                        drAudiotemp = oDashmpdAudioTable.Select("Bitrate >0 and AudioType='webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oDashmpdAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }
                    else
                    {
                        drAudiotemp = oDashmpdAudioTable.Select("Bitrate >0 and AudioType<>'webm'", "Bitrate desc");
                        if (drAudiotemp.Length == 0)
                            drAudiotemp = oDashmpdAudioTable.Select("Bitrate >0", "Bitrate desc");
                    }

                    if (drAudiotemp != null)
                    {
                        if (drAudiotemp.Length > 0)
                        {
                            // The URL and type come from the top row. The type gets a leading dot,
                            // and a mismatch with sType sets ".mkv" as the combined type.
                            m_AudioDownloadUrl = drAudiotemp[0].ItemArray[0].ToString();
                            sAudioFileType = drAudiotemp[0].ItemArray[1].ToString();
                            if (!sAudioFileType.StartsWith("."))
                            {
                                sAudioFileType = "." + sAudioFileType;
                            }

                            if (sType != sAudioFileType)
                            {
                                sCombinedFileType = ".mkv";
                            }
                        }
                    }
                    drAudiotemp = null;
                }
            }
            catch (Exception oException)
            {
                // The error is logged and reported. Any ref values assigned before the exception
                // stay assigned.
                oErrorLog.Write("GetDashmpdDownloadUrl", oException.Message);
                DownloadErrorHandler(this, oException);
            }

            return sDownloadUrl;
        }

        #region Methods and function to download a file

        /// <summary>
        /// Creates the instance through CreateWbInstance and clears the pause, cancel, stop and
        /// unknown-try flags. SaveDetail runs next, so the saved state already has the flags
        /// cleared, and then Start runs. Exceptions here are only logged and are not passed to
        /// DownloadErrorHandler.
        /// </summary>
        public void StartFileDownload()
        {
            try
            {
                CreateWbInstance();
                m_Pause = m_Cancel = m_Stop = false;
                m_tryUnknown = false;
                SaveDetail();
                Start();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartFileDownload", oException.Message);
            }
        }

        /// <summary>
        /// Clears m_IsErrorReported, works out where to start, and calls the three-argument
        /// overload with the current URL and file name.
        /// </summary>
        public void Start()
        {
            try
            {
                UpdateStatusHandler(this);
                m_IsErrorReported = false;
                m_StartPoint = 0;
                // When resuming, the offset is the existing file's length in bytes. For a
                // 5,242,880-byte partial file the transfer starts at 5242880. With no file, or
                // without m_Resume, it starts at 0.
                if (m_Resume == true)
                {
                    if (System.IO.File.Exists(m_FileName) == true)
                    {
                        FileInfo fi = new FileInfo(m_FileName);
                        m_StartPoint = fi.Length;
                    }
                }
                Start(m_DownloadUrl, m_FileName, m_StartPoint);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("Start", oException.Message);
            }
        }

        /// <summary>
        /// Checks the control flags before any work begins. If pause or cancel is set, it records a
        /// Paused or Stopped state, raises CancelledHandler, saves details and returns without
        /// starting a thread.
        /// </summary>
        void Start(String url, String path, Int64 startPoint)
        {
            try
            {
                // The single bar is the non-short-circuit boolean OR. It gives the same result as
                // ||, so stop is forced when either flag is set.
                if (m_Cancel | m_Pause)
                    m_Stop = true;

                if (m_Stop)
                {
                    // Pause takes priority, so when both pause and cancel are set, the recorded
                    // state is Paused.
                    if (m_Pause)
                        m_DownloadState = enumDownloadState.Paused;
                    else
                        m_DownloadState = enumDownloadState.Stopped;
                    CancelledHandler(this, new EventArgs());
                    SaveDetail();
                }

                if (m_Pause || m_Cancel || m_Stop)
                    return;

                // The arguments are boxed into one list because ParameterizedThreadStart passes a
                // single object. The worker must read them in this order: URL string, path string,
                // then Int64 offset.
                List<object> oList = new List<object>();
                oList.Add(url);
                oList.Add(path);
                oList.Add(startPoint);

                Thread oThread = new Thread(new ParameterizedThreadStart(DoWork));
                // As a background thread, the worker does not keep the process alive once all
                // foreground threads have ended.
                oThread.IsBackground = true;
                oThread.Start(oList);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("Start(String url, String path, Int64 startPoint)", oException.Message);
            }
        }

        /// <summary>
        /// Combines the steps of Start and its three-argument overload into one body. It resets the
        /// error flag, takes the resume offset from the file length and applies the same pause and
        /// cancel checks. The work then runs on DoWorkYoutubeWithThread instead of DoWork.
        /// </summary>
        void StartYoutube()
        {
            try
            {
                UpdateStatusHandler(this);
                m_IsErrorReported = false;
                m_StartPoint = 0;
                if (m_Resume == true)
                {
                    if (System.IO.File.Exists(m_FileName) == true)
                    {
                        FileInfo fi = new FileInfo(m_FileName);
                        m_StartPoint = fi.Length;
                    }
                }

                string url = m_DownloadUrl, path = m_FileName;
                Int64 startPoint = m_StartPoint;

                // As in the overload, pause or cancel forces stop. A Paused state takes priority
                // over Stopped when recording why the transfer did not start.
                if (m_Cancel | m_Pause)
                    m_Stop = true;

                if (m_Stop)
                {
                    if (m_Pause)
                        m_DownloadState = enumDownloadState.Paused;
                    else
                        m_DownloadState = enumDownloadState.Stopped;
                    CancelledHandler(this, new EventArgs());
                    SaveDetail();
                }

                if (m_Pause || m_Cancel || m_Stop)
                    return;

                // The list holds the URL, path and Int64 offset in that order, which is the same
                // layout that DoWork receives.
                List<object> oList = new List<object>();
                oList.Add(url);
                oList.Add(path);
                oList.Add(startPoint);

                Thread oThread = new Thread(new ParameterizedThreadStart(DoWorkYoutubeWithThread));
                oThread.IsBackground = true;
                oThread.Start(oList);
            }
            catch (Exception oException)
            {
                // The log label is the same text the three-argument overload uses, so entries from
                // the two methods share one label.
                oErrorLog.Write("Start(String url, String path, Int64 startPoint)", oException.Message);
            }
        }
        #endregion
    }
}
