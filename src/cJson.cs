// The site parsers call this decoder both as cJson and as MiniJSON.cJson; the global using makes
// the short spelling find the one class below.
global using MiniJSON;

using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    /// <summary>
    /// Decodes JSON text into the objects the site parsers cast: an object becomes a Hashtable,
    /// an array an ArrayList, a string a string, a number a double, true/false a bool and null
    /// null. Text that is not valid JSON gives null.
    /// </summary>
    public class cJson
    {
        public static object JsonDecode(string sJson)
        {
            if (sJson == null)
            {
                return null;
            }
            int nIndex = 0;
            bool bSuccess = true;
            object oValue = ParseValue(sJson, ref nIndex, ref bSuccess);
            return bSuccess ? oValue : null;
        }

        private static void SkipWhiteSpace(string sJson, ref int nIndex)
        {
            while (nIndex < sJson.Length && char.IsWhiteSpace(sJson[nIndex]))
            {
                nIndex++;
            }
        }

        private static object ParseValue(string sJson, ref int nIndex, ref bool bSuccess)
        {
            SkipWhiteSpace(sJson, ref nIndex);
            if (nIndex >= sJson.Length)
            {
                bSuccess = false;
                return null;
            }
            char cFirst = sJson[nIndex];
            if (cFirst == '{')
            {
                return ParseObject(sJson, ref nIndex, ref bSuccess);
            }
            if (cFirst == '[')
            {
                return ParseArray(sJson, ref nIndex, ref bSuccess);
            }
            if (cFirst == '"')
            {
                return ParseString(sJson, ref nIndex, ref bSuccess);
            }
            if (cFirst == '-' || char.IsDigit(cFirst))
            {
                return ParseNumber(sJson, ref nIndex, ref bSuccess);
            }
            foreach (string sWord in new string[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(sJson, nIndex, sWord, 0, sWord.Length) == 0)
                {
                    nIndex += sWord.Length;
                    if (sWord == "null")
                    {
                        return null;
                    }
                    return sWord == "true";
                }
            }
            bSuccess = false;
            return null;
        }

        private static Hashtable ParseObject(string sJson, ref int nIndex, ref bool bSuccess)
        {
            Hashtable oTable = new Hashtable();
            nIndex++;
            SkipWhiteSpace(sJson, ref nIndex);
            if (nIndex < sJson.Length && sJson[nIndex] == '}')
            {
                nIndex++;
                return oTable;
            }
            while (bSuccess)
            {
                SkipWhiteSpace(sJson, ref nIndex);
                if (nIndex >= sJson.Length || sJson[nIndex] != '"')
                {
                    bSuccess = false;
                    break;
                }
                string sKey = ParseString(sJson, ref nIndex, ref bSuccess);
                SkipWhiteSpace(sJson, ref nIndex);
                if (!bSuccess || nIndex >= sJson.Length || sJson[nIndex] != ':')
                {
                    bSuccess = false;
                    break;
                }
                nIndex++;
                object oValue = ParseValue(sJson, ref nIndex, ref bSuccess);
                if (!bSuccess)
                {
                    break;
                }
                // A repeated key keeps its last value.
                oTable[sKey] = oValue;
                SkipWhiteSpace(sJson, ref nIndex);
                if (nIndex < sJson.Length && sJson[nIndex] == ',')
                {
                    nIndex++;
                }
                else if (nIndex < sJson.Length && sJson[nIndex] == '}')
                {
                    nIndex++;
                    return oTable;
                }
                else
                {
                    bSuccess = false;
                }
            }
            return null;
        }

        private static ArrayList ParseArray(string sJson, ref int nIndex, ref bool bSuccess)
        {
            ArrayList oList = new ArrayList();
            nIndex++;
            SkipWhiteSpace(sJson, ref nIndex);
            if (nIndex < sJson.Length && sJson[nIndex] == ']')
            {
                nIndex++;
                return oList;
            }
            while (bSuccess)
            {
                object oValue = ParseValue(sJson, ref nIndex, ref bSuccess);
                if (!bSuccess)
                {
                    break;
                }
                oList.Add(oValue);
                SkipWhiteSpace(sJson, ref nIndex);
                if (nIndex < sJson.Length && sJson[nIndex] == ',')
                {
                    nIndex++;
                }
                else if (nIndex < sJson.Length && sJson[nIndex] == ']')
                {
                    nIndex++;
                    return oList;
                }
                else
                {
                    bSuccess = false;
                }
            }
            return null;
        }

        private static string ParseString(string sJson, ref int nIndex, ref bool bSuccess)
        {
            StringBuilder oBuilder = new StringBuilder();
            nIndex++;
            while (nIndex < sJson.Length)
            {
                char cChar = sJson[nIndex++];
                if (cChar == '"')
                {
                    return oBuilder.ToString();
                }
                if (cChar != '\\')
                {
                    oBuilder.Append(cChar);
                    continue;
                }
                if (nIndex >= sJson.Length)
                {
                    break;
                }
                cChar = sJson[nIndex++];
                switch (cChar)
                {
                    case 'b': oBuilder.Append('\b'); break;
                    case 'f': oBuilder.Append('\f'); break;
                    case 'n': oBuilder.Append('\n'); break;
                    case 'r': oBuilder.Append('\r'); break;
                    case 't': oBuilder.Append('\t'); break;
                    case 'u':
                        int nCode;
                        if (nIndex + 4 > sJson.Length || !int.TryParse(sJson.Substring(nIndex, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nCode))
                        {
                            bSuccess = false;
                            return null;
                        }
                        oBuilder.Append((char)nCode);
                        nIndex += 4;
                        break;
                    default:
                        // \" \\ \/ and any other escaped character stand for themselves.
                        oBuilder.Append(cChar);
                        break;
                }
            }
            bSuccess = false;
            return null;
        }

        private static object ParseNumber(string sJson, ref int nIndex, ref bool bSuccess)
        {
            int nStart = nIndex;
            while (nIndex < sJson.Length && "0123456789+-.eE".IndexOf(sJson[nIndex]) >= 0)
            {
                nIndex++;
            }
            double nNumber;
            if (!double.TryParse(sJson.Substring(nStart, nIndex - nStart), NumberStyles.Float, CultureInfo.InvariantCulture, out nNumber))
            {
                bSuccess = false;
                return null;
            }
            return nNumber;
        }
    }
}
