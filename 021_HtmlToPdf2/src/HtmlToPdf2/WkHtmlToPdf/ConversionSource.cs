/*
 * Mutable holder for an HTML string and two string-to-string settings dictionaries, exposed
 * through plain get/set properties with no validation; each field stays null until assigned.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;

namespace HtmlToPdf.WkHtmlToPdf
{
    public sealed class ConversionSource
    {
        private string _Html;

        public string Html
        {
            get { return _Html; }
            set { _Html = value; }
        }



        private IDictionary<string, string> _GlobalSettings;

        /// <summary>
        /// The setter keeps the caller's dictionary reference rather than a copy, so later edits by
        /// the caller show up here.
        /// </summary>
        public IDictionary<string, string> GlobalSettings
        {
            get { return _GlobalSettings; }
            set { _GlobalSettings = value; }
        }

        private IDictionary<string, string> _ObjectSettings;

        public IDictionary<string, string> ObjectSettings
        {
            get { return _ObjectSettings; }
            set { _ObjectSettings = value; }
        }
    }
}
