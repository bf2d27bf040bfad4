/*
 * Plain property bags with no constructors, logic or validation, so each string or array property
 * stays null and each number or char stays zero until a caller sets it; any range or null checks
 * on these values must happen wherever they are read.
 */
using ConfigSuite;
using EventsEngine;
using Microsoft.AspNetCore.Mvc;
using Microsoft.VisualBasic;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace WebAppServerApi.Models
{
    public class JoinModel
    {
        public string Separator { get; set; }

        /// <summary>
        /// Typed as object, so any value is accepted here, separate from the string array in Value.
        /// </summary>
        public object Values { get; set; }

        public string[] Value { get; set; }

        public int StartIndex { get; set; }

        public int Count { get; set; }
    }

    public class CopyToModel
    {
        public string Source { get; set; }

        public int SourceIndex { get; set; }

        public string[] Destination { get; set; }

        public int DestinationIndex { get; set; }

        public int Count { get; set; }

    }

    public class IndexModel
    {
        public string Source { get; set; }

        public string Value { get; set; }

        public int StartIndex { get; set; }

        public int Count { get; set; }

        public char[] AnyOf { get; set; }

    }

public class SourceModel
    {
        public string Source { get; set; }
        /// <summary>
        /// Holds an untyped value alongside the string Source; both can be set independently.
        /// </summary>
        public object SourceObject { get; set; }
        public string Value { get; set; }

        public int StartIndex { get; set; }

        public int Count { get; set; }

        public char[] AnyOf { get; set; }

        public int TotalWidth { get; set; } 

        public char PaddingChar { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        /// <summary>
        /// Unlike JoinModel's string Separator, this one is a char array.
        /// </summary>
        public char[] Separator { get; set; }

        public int Len { get; set; }

        /// <summary>
        /// A string array, not a char array like AnyOf.
        /// </summary>
        public string[] TrimChars { get; set; }

    }

}
