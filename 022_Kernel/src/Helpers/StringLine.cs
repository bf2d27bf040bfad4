/*
 * Reads and writes fields of a text line split on a separator character, which defaults to a
 * comma. The static helpers split the whole string on every call, convert one field by index, and
 * return 0, false or a default DateTime when the field is empty, missing or cannot be parsed; the
 * setters split, pad with empty fields up to the index and rejoin. An instance parses a line once
 * into a list, joins pieces split inside quotes back into one value, then supports indexed reads,
 * edits and removals, and ToString joins the list with the separator. The trigger helpers swap
 * quotes, commas, semicolons and line breaks for word tokens and back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace Kernel.Helpers
{
    public partial class StringLine
    {
        /// <summary>
        /// Parsed fields in order; for quoted fields the surrounding quote characters are kept in
        /// the value.
        /// </summary>
        IList<string> values;
        /// <summary>
        /// Separator that ToString uses to join the fields again.
        /// </summary>
        char sep;
        /// <summary>
        /// With the default comma separator, parsing uses the invariant culture, so "1,2.5" at
        /// index 1 gives 2.5.
        /// </summary>
        public static double GetElementDouble(string source, int index)
        {
            return StringLine.GetElementDouble(source, index, ',');
        }
        /// <summary>
        /// An empty field or a value Convert cannot parse gives 0, so 0 cannot be told apart from a
        /// missing or bad field. Parsing uses the invariant culture when sep is a comma and the
        /// current culture otherwise.
        /// </summary>
        public static double GetElementDouble(string source, int index, char sep)
        {
            double val = 0;
            string val1 = StringLine.GetElement(source, index, sep);
            if(val1.Length == 0)
                return 0;
            try{
                val = sep == ',' ? Convert.ToDouble(val1, CultureInfo.InvariantCulture) : Convert.ToDouble(val1);
            }catch(Exception){
                val = 0;
            }
            return val;
        }
        public static int GetElementInt(string source, int index)
        {
            return StringLine.GetElementInt(source, index, ',');
        }
        /// <summary>
        /// Convert.ToInt32 accepts only whole numbers, so "2.5" throws and gives 0.
        /// </summary>
        public static int GetElementInt(string source, int index, char sep)
        {
            string val1 = StringLine.GetElement(source, index, sep);
            if(val1.Length == 0)
                return 0;
            int val = 0;
            try{
                val = Convert.ToInt32(val1);
            }catch(Exception){
                val = 0;
            }
            return val;
        }
        public static int GetElementByte(string source, int index)
        {
            return StringLine.GetElementInt(source, index, ',');
        }
        /// <summary>
        /// Convert.ToByte throws outside 0 to 255, so "300" gives 0.
        /// </summary>
        public static byte GetElementByte(string source, int index, char sep)
        {
            string val1 = StringLine.GetElement(source, index, sep);
            if(val1.Length == 0)
                return 0;
            byte val = 0;
            try{
                val = Convert.ToByte(val1);
            }catch(Exception){
                val = 0;
            }
            return val;
        }
        public static DateTime GetElementDateTime(string source, int index)
        {
            return StringLine.GetElementDateTime(source, index, ',');
        }
        /// <summary>
        /// An empty or unparsable field gives new DateTime(), which is DateTime.MinValue; parsing
        /// uses the current culture.
        /// </summary>
        public static DateTime GetElementDateTime(string source, int index, char sep)
        {
            DateTime val = new DateTime();
            string val1 = StringLine.GetElement(source, index, sep);
            if(val1.Length == 0)
                return new DateTime();
            try{
                val = Convert.ToDateTime(val1);
            }catch(Exception){
                val = new DateTime();
            }
            return val;

        }
        public static bool GetElementBool(string source, int index)
        {
            return StringLine.GetElementBool(source, index, ',');
        }
        /// <summary>
        /// Convert.ToBoolean accepts "True" or "false" in any case, while text such as "1" or "yes"
        /// throws and gives false.
        /// </summary>
        public static bool GetElementBool(string source, int index, char sep)
        {
            string val1 = StringLine.GetElement(source, index, sep);
            
            if(val1.Length == 0)
                return false;
            bool val = false;
            try{
                val = Convert.ToBoolean(val1);
            }catch(Exception){
                val = false;
            }
            return val;
        }
        


        public static string GetElement(string source, int index)
        {
            return StringLine.GetElement( source, index, ',');
        }
        /// <summary>
        /// Plain split with no quote handling, so a quoted field that contains the separator comes
        /// back in pieces. A null source or an index past the end gives an empty string, while a
        /// negative index throws.
        /// </summary>
        public static string GetElement(string source, int index, char sep)
        {
            if(source == null)
                return "";
            string[] val = source.Split(sep);
            if(index >= val.Length)
                return "";
            return val[index];
        }


        public static string SetElementInt(string source, int index, int val)
        {
            return StringLine.SetElement(source, index, val.ToString());
        }
        public static string SetElementInt(string source, int index, int val, char sep)
        {
            return StringLine.SetElement(source, index, val.ToString(), sep);
        }
        public static string SetElementByte(string source, int index, byte val, char sep)
        {
            return StringLine.SetElement(source, index, val.ToString(), sep);
        }
        public static string SetElementDateTime(string source, int index, DateTime val)
        {
            return StringLine.SetElement(source, index, val.ToString());
        }
        public static string SetElementDateTime(string source, int index, DateTime val, char sep)
        {
            return StringLine.SetElement(source, index, val.ToString(), sep);
        }
        public static string SetElementBool(string source, int index, bool val)
        {
            return StringLine.SetElement(source, index, val.ToString());
        }
        public static string SetElementBool(string source, int index, bool val, char sep)
        {
            return StringLine.SetElement(source, index, val.ToString(), sep);
        }
        public static string SetElementDouble(string source, int index, double val)
        {
            // Writes with the invariant culture so that GetElementDouble with its default comma
            // reads the value back, e.g. 2.5 is written as "2.5".
            return StringLine.SetElement(source, index, val.ToString(CultureInfo.InvariantCulture));
        }
        public static string SetElementDouble(string source, int index, double val, char sep)
        {
            // For separators other than a comma, the current culture is used on both sides,
            // matching how GetElementDouble with the same separator parses.
            return StringLine.SetElement(source, index, val.ToString(sep == ',' ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture), sep);
        }
        public static string SetElement(string source, int index, string val)
        {
            return StringLine.SetElement(source, index, val, ',');
        }
        /// <summary>
        /// A null source counts as one empty field. The loop runs up to the larger of the last
        /// existing index and the target index, so "a,b" with index 3 and "x" gives "a,b,,x", and
        /// "a,b,c" with index 1 gives "a,x,c".
        /// </summary>
        public static string SetElement(string source, int index, string val, char sep)
        {
           string[] aryval = new string[]{""};
           if(source != null){
               aryval = source.Split(sep);
           }

           StringBuilder sb = new StringBuilder();

           int val1 = 0;
           while(val1 <= Math.Max(aryval.Length-1, index)){

               if(val1 == index){
                    sb.Append(val);
                }else{
                    if(val1 < aryval.Length){
                        sb.Append(aryval[val1]);
                    }else{
                        sb.Append("");
                    }
                }

                // A separator goes between fields only, never after the last one.
                if(val1 < Math.Max(aryval.Length-1, index)){
                    sb.Append(sep);
                }
               val1++;
           }
           return sb.ToString();
        }



        public StringLine()
        {
            values = new List<string>();
            sep = ',';
        }
        public StringLine(char sep)
        {
            values = new List<string>();
            this.sep = ',';
            this.sep = sep;
        }
        public StringLine(string source)
            :this(source, ',')
        {
        }
        /// <summary>
        /// Example: a,"b,c",d splits into a, "b, c", d, and the loop joins the middle pieces back,
        /// so values holds a, "b,c" with its quotes, and d, giving a Count of 3.
        /// </summary>
        public StringLine(string source, char sep)
        {
            values = new List<string>();
            this.sep = ',';
            this.sep = sep;
            // isSeted true means no quoted value is open, so the next piece starts a new field;
            // false means pieces are being joined back with the separator until a closing quote.
            var isSeted = false;
            var val = string.Empty;
            
            
            if(source != null){
                
                var val1 = source.Split(sep);
                isSeted = true;
                val = string.Empty;
                for (var index = 0; index < val1.Length; index++)
                {
                    var element = val1[index];

                    // A piece that is quoted on both ends is already a complete field.
                    if(element.StartsWith("\"") && element.EndsWith("\"") && element.Length > 1){
                        val = element;
                        isSeted = true;
                    }else{
                        // A lone quote character opens a value when none is open and closes it
                        // otherwise.
                        if(element.Equals("\"")){
                            if(isSeted){
                                val = element;
                                isSeted = false;
                            }else{
                                val = val + sep.ToString() + element;
                                isSeted = true;
                            }
                        }else{
                            // An opening quote restarts val, which drops any pieces gathered since
                            // an earlier quote that never closed.
                            if(element.StartsWith("\"")){
                                val = element;
                                isSeted = false;
                            }else{
                                if(element.EndsWith("\"")){
                                    if(isSeted){
                                        val = element;
                                    }else{
                                        val = val + sep.ToString() + element;
                                        isSeted = true;
                                    }
                                }else{
                                    if(isSeted){
                                        val = element;
                                    }else{
                                        val = val + sep.ToString() + element;
                                    }
                                }
                            }
                        }
                    }

                    // A value is added only once it is complete, so pieces after a final opening
                    // quote with no closing quote never reach values.
                    if(isSeted){
                        values.Add(val);
                        val = string.Empty;
                    }
                }
            }
            
        }
        public int Count
        {
            get
            {
                if (values == null)
                    return 0;
                return values.Count;
            }
        }
        /// <summary>
        /// Unlike the static comma overload, this parses with the current culture whatever the
        /// separator is.
        /// </summary>
        public double GetElementDouble(int index)
        {
            double val = 0;
            string val1 = this.GetElement(index);
            if (val1.Length == 0)
                return 0;
            try
            {
                val = Convert.ToDouble(val1);
            }
            catch (Exception)
            {
                val = 0;
            }
            return val;
        }
        public int GetElementInt(int index)
        {
            string val1 = this.GetElement(index);
            if (val1.Length == 0)
                return 0;
            int val = 0;
            try
            {
                val = Convert.ToInt32(val1);
            }
            catch (Exception)
            {
                val = 0;
            }
            return val;
        }
        public bool GetElementBool(int index)
        {
            string val1 = this.GetElement(index);
            if (val1.Length == 0)
                return false;
            bool val = false;
            try
            {
                val = Convert.ToBoolean(val1);
            }
            catch (Exception)
            {
                val = false;
            }
            return val;
        }
        public string GetElement(int index)
        {
            if (values == null)
                return "";
            if (index >= values.Count)
                return "";
            return values[index];
        }
        public void SetElementInt(int index, int val)
        {
            this.SetElement(index, val.ToString());
        }
        /// <summary>
        /// Written with the current culture, the same culture GetElementDouble uses to read it
        /// back.
        /// </summary>
        public void SetElementDouble(int index, double val)
        {
            this.SetElement(index, val.ToString());
        }
        /// <summary>
        /// Pads with empty strings up to the index before assigning; e.g. with Count 2 and index 4,
        /// three empty fields are added and then field 4 is set. A negative index throws from the
        /// list indexer.
        /// </summary>
        public void SetElement(int index, string val)
        {
            int val1 = this.Count;
            while (val1 <= index)
            {
                values.Add("");
                val1++;
            }
            values[index] = val;
        }
        public void Add(string val)
        {
            values.Add(val);
        }
        /// <summary>
        /// An index past the end is ignored; later fields shift down by one.
        /// </summary>
        public void Remove(int index)
        {
            if (index >= values.Count)
                return;
            values.RemoveAt(index);
        }  
        /// <summary>
        /// Removes the first index fields from the front and stops early if the list empties; zero
        /// or a negative count removes nothing.
        /// </summary>
        public void RemoveElements(int index)
        {
            int n = 0;
            while (n < index)
            {
                if (values.Count <= 0)
                    return;
                values.RemoveAt(0);
                n++;
            }
        }
        /// <summary>
        /// No quotes are added here. Parsed quoted fields keep their own quotes, so a,"b,c",d joins
        /// back to the same text, but a value stored through SetElement or Add that contains the
        /// separator is not quoted.
        /// </summary>
        public override string ToString()
        {
            return string.Join(sep, values);
        }

        /// <summary>
        /// Inner quote characters are not escaped.
        /// </summary>
        public static string ExportWithQuotes(string value){
            return "\"" + value +"\"";
        }
        /// <summary>
        /// Quotes are replaced first, and every replaced character becomes a plain-letter token, so
        /// the result holds no comma, semicolon, quote or line break. Character 0x13 is removed,
        /// and FormatImportTrigger has no token that brings it back.
        /// </summary>
        public static string FormatExportTrigger(string value){
            if(value == null)
                return "";
            return value.Replace("\"", "SVQuotes").Replace(",", "SVComma")
                           .Replace(";", "SVSemiComma").Replace("\n", "SVBarN")
                           .Replace("\r", "SVBarR").Replace(((char)0x0013).ToString(),"");
        }
        /// <summary>
        /// Reverses FormatExportTrigger token by token, so text with no tokens comes back
        /// unchanged.
        /// </summary>
        public static string FormatImportTrigger(string value){
            if(value == null) return "";
            return value.Replace("SVQuotes", "\"").Replace("SVComma", ",")
                        .Replace("SVSemiComma", ";").Replace("SVBarN", "\n")
                        .Replace("SVBarR", "\r");
        }
    }
}
