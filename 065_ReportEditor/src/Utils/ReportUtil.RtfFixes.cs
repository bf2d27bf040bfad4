/*
 * Post-processes an RTF string through separate string-rewriting steps. AlignTableRows splits the
 * text into table and non-table segments, applies per-table alignment from
 * ReportInfo.tablesInfo.Aligns and adds row-positioning keywords. InsertPageSetup adds paper size,
 * orientation and margins. ReplaceFontAndColorTables turns $R3BLAC0…$ marker tokens into spaces,
 * backslashes, and font or color table indices, appending table entries for unknown names.
 * FixBulletSymbol swaps one list-text escape for the \bullet control word. Each method takes the
 * RTF as an object, casts it to string and returns a new string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        private static string AlignTableRows(object rtfStr, ReportInfo complexColumnJson)
        {
            // With no row start present, the text is returned untouched and no alignment or
            // positioning keywords are added.
            int index = ((string)rtfStr).IndexOf("\\trowd");
            if (index == -1)
            {
                return (string)rtfStr;
            }
            string text = "";
            List<string> parts = new List<string>();
            List<bool> isTableList = new List<bool>();
            string str = (string)rtfStr;
            // Each pass cuts off the text before the next "\trowd" and the table that follows. A
            // table ends at "\row}}\r\n" when the next character is "{" or "}". The two lists stay
            // parallel, and isTableList marks which segments are tables.
            while (index != -1)
            {
                int endIndex = str.IndexOf("\\row}}\r\n{");
                if (endIndex == -1)
                {
                    endIndex = str.IndexOf("\\row}}\r\n}");
                }
                if (endIndex == -1)
                {
                    // Without an end marker, the rest of the text, including this row start, goes
                    // into the final non-table segment.
                    break;
                }
                string str2 = str.Substring(index, endIndex + "\\row}}\r\n".Length - index);
                parts.Add(str.Substring(0, index));
                isTableList.Add(false);
                parts.Add(str2);
                isTableList.Add(true);
                str = str.Substring(endIndex + "\\row}}\r\n".Length);
                index = str.IndexOf("\\trowd");
            }
            parts.Add(str);
            isTableList.Add(false);
            string newValue = "";
            int num = 0;
            // num counts tables in order, so Aligns[n] applies to the n-th table. For example,
            // Aligns ["Left","Center"] leaves the first table alone and changes \trql to \trqc in
            // the second. Tables past the end of Aligns keep their alignment.
            if (complexColumnJson.tablesInfo != null && complexColumnJson.tablesInfo.Aligns.Count > 0)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    if (!isTableList[i])
                    {
                        continue;
                    }
                    if (complexColumnJson.tablesInfo.Aligns.Count > num && complexColumnJson.tablesInfo.Aligns[num] != "Left")
                    {
                        string text3 = complexColumnJson.tablesInfo.Aligns[num];
                        if (text3 == "Center")
                        {
                            newValue = "\\trqc";
                        }
                        else if (text3 == "Right")
                        {
                            newValue = "\\trqr";
                        }
                        parts[i] = parts[i].Replace("\\trql", newValue);
                    }
                    num++;
                }
            }
            foreach (string item in parts)
            {
                text += item;
            }
            // This runs on the joined text, so every "\trowd" gets the positioning keywords,
            // including any in the unsplit tail.
            text = text.Replace("\\trowd", "\\trowd\\tpvpara\\tposy0\\tdfrmtxtLeft180\\tdfrmtxtRight180");
            return text;
        }

        private static string InsertPageSetup(object rtfStr, bool isVertical, bool isA4)
        {
            // The setup keywords go just before the first "\loch\hich". If that run is absent, the
            // string comes back unchanged.
            int index = ((string)rtfStr).IndexOf("\\loch\\hich");
            if (index != -1)
            {
                string text = "\\margl40\\margr40\\margt40\\margb40 ";
                string text2 = string.Empty;
                if (isVertical)
                {
                    text2 = (isA4 ? "\\paperw11906\\paperh16838" : " \\paperw12242\\paperh15842") + text;
                }
                else
                {
                    // Landscape adds \landscape and swaps width and height relative to the
                    // portrait values for the same paper choice.
                    string text3 = (isA4 ? "\\landscape\\paperw16840\\paperh11907" : " \\landscape\\paperw15840\\paperh12240");
                    text2 = text3 + text;
                }
                rtfStr = ((string)rtfStr).Insert(index, text2);
            }
            return (string)rtfStr;
        }

        private static string ReplaceFontAndColorTables(object rtfStr)
        {
            // Space markers become real spaces, and backslash markers become "\".
            rtfStr = ((string)rtfStr).Replace("$R3BLAC0SPACEHERE$ }", " }").Replace("$R3BLAC0SPACEHERE$", " ");
            rtfStr = ((string)rtfStr).Replace(" $R3BLAC0HERE", "$R3BLAC0HERE").Replace("$R3BLAC0HERE$", "\\").Replace("$R3BLAC0HEREEND$", "\\");
            // These three chained replaces leave every font-end marker followed by exactly one
            // space. Markers that already had a space are parked under a temporary name so that
            // the second replace cannot add another.
            rtfStr = ((string)rtfStr).Replace("$R3BLAC0HEREFFEND$ ", "$R3BLAC0HEREFFENDWITHOUTSPACE$ ").Replace("$R3BLAC0HEREFFEND$", "$R3BLAC0HEREFFEND$ ").Replace("$R3BLAC0HEREFFENDWITHOUTSPACE$", "$R3BLAC0HEREFFEND$");
            int index = ((string)rtfStr).IndexOf("\\ltrch  }");
            // Each group ending in "\ltrch  }" (two spaces) is deleted, from the nearest "{"
            // before it to the next "}". The search then resumes at the deletion point. If no "{"
            // is found, it skips five characters ahead.
            while (index >= 0)
            {
                int start = ((string)rtfStr).Substring(0, index).LastIndexOf("{");
                int end = ((string)rtfStr).IndexOf("}", index);
                if (start >= 0)
                {
                    rtfStr = ((string)rtfStr).Remove(start, end - start + 1);
                }
                index = ((string)rtfStr).IndexOf("\\ltrch  }", (start >= 0) ? start : (index + 5));
            }
            if (((string)rtfStr).Contains("\\colortbl"))
            {
                // Color entries lie between "\colortbl" and the first ";}". For
                // ";\red255\green0\blue0;}" this gives ["", "\red255\green0\blue0"], so a marker
                // holding that color (with backslashes doubled) becomes index 1.
                string[] colors = ((string)rtfStr).Substring(((string)rtfStr).IndexOf("\\colortbl") + 9, ((string)rtfStr).IndexOf(";}", ((string)rtfStr).IndexOf("\\colortbl")) - (((string)rtfStr).IndexOf("\\colortbl") + 9)).Split(';');
                for (int i = 0; i < colors.Length; i++)
                {
                    rtfStr = ((string)rtfStr).Replace("$R3BLAC0HEREFG$" + colors[i].Replace("\\", "\\\\") + "$R3BLAC0HEREFGEND$", i.ToString());
                }
                int num = ((string)rtfStr).IndexOf("$R3BLAC0HEREFG$");
                while (num >= 0)
                {
                    int num2 = ((string)rtfStr).IndexOf("$R3BLAC0HEREFGEND$", num);
                    if (num2 >= 0)
                    {
                        string text = ((string)rtfStr).Substring(num + 15, num2 - (num + 15));
                        colors = colors.Append(text).ToArray();
                        // An unknown color is appended before the table's closing brace with its
                        // backslashes undoubled. All its markers then take the new last index.
                        rtfStr = ((string)rtfStr).Insert(((string)rtfStr).IndexOf("}", ((string)rtfStr).IndexOf("\\colortbl")), text.Replace("\\\\", "\\") + ";");
                        rtfStr = ((string)rtfStr).Replace("$R3BLAC0HEREFG$" + text + "$R3BLAC0HEREFGEND$", (colors.Length - 1).ToString());
                    }
                    num = ((string)rtfStr).IndexOf("$R3BLAC0HEREFG$");
                }
            }
            if (!((string)rtfStr).Contains("\\fonttbl"))
            {
                return (string)rtfStr;
            }
            if (((string)rtfStr).IndexOf("}}", ((string)rtfStr).IndexOf("\\fonttbl")) <= 0)
            {
                return (string)rtfStr;
            }
            // Font names come from the table text up to the first "}}". Each ';' piece keeps only
            // the text after its first space. The last piece is dropped.
            string[] array = ((string)rtfStr).Substring(((string)rtfStr).IndexOf("\\fonttbl") + 8, ((string)rtfStr).IndexOf("}}", ((string)rtfStr).IndexOf("\\fonttbl")) - (((string)rtfStr).IndexOf("\\fonttbl") + 8)).Split(';');
            for (int j = 0; j < array.Length; j++)
            {
                array[j] = array[j].Substring(array[j].IndexOf(" ") + 1);
            }
            array = array.SkipLast(1).ToArray();
            for (int k = 0; k < array.Length; k++)
            {
                // Marker names use "_" for spaces. The first name maps to 0 and name k maps to
                // k+1, so the second listed font is written as 2.
                rtfStr = ((string)rtfStr).Replace("$R3BLAC0HEREFF$" + array[k].Replace(" ", "_") + "$R3BLAC0HEREFFEND$", ((k == 0) ? k : (k + 1)).ToString());
            }
            int num3 = ((string)rtfStr).IndexOf("$R3BLAC0HEREFF$");
            while (num3 >= 0)
            {
                int num4 = ((string)rtfStr).IndexOf("$R3BLAC0HEREFFEND$", num3);
                if (num4 >= 0)
                {
                    string text2 = ((string)rtfStr).Substring(num3 + 15, num4 - (num3 + 15));
                    array = array.Append(text2).ToArray();
                    // An unknown font is inserted inside the table, before its final "}", as a new
                    // \f entry numbered by the array length after appending. Its markers get that
                    // same number, with underscores turned back into spaces.
                    rtfStr = ((string)rtfStr).Insert(((string)rtfStr).IndexOf("}}", ((string)rtfStr).IndexOf("\\fonttbl")) + 1, "{\\f" + array.Length.ToString() + "\\fcharset0 " + text2.Replace("_", " ").Trim() + ";}");
                    rtfStr = ((string)rtfStr).Replace("$R3BLAC0HEREFF$" + text2 + "$R3BLAC0HEREFFEND$", array.Length.ToString());
                }
                num3 = ((string)rtfStr).IndexOf("$R3BLAC0HEREFF$");
            }
            return (string)rtfStr;
        }

        private static string FixBulletSymbol(object rtfStr)
        {
            // Only the hex-escaped character directly after \pntxtb is replaced, so bullet list
            // text uses the \bullet control word.
            return ((string)rtfStr).Replace("\\pntxtb\\'B7", "\\pntxtb\\bullet");
        }
    }
}
