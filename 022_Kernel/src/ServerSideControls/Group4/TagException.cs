/*
 * Internal exception bundling a message with a tag name and an integer code, each assigned in the
 * constructor and readable only through getters.
 */
using System;

namespace ServerSideControls.Group4
{
    internal class TagException : System.Exception
    {
        private string tagName;
        private int code;

        /// <summary>
        /// Parameter order is code, tag name, message: c is stored as Code, d as TagName, e goes to
        /// the base message.
        /// </summary>
        public TagException(int c, string d, string e) : base(e)
        {
            code = c;
            tagName = d;
        }

        public string TagName
        {
            get
            {
                return tagName;
            }
        }

        public int Code
        {
            get
            {
                return code;
            }
        }
    }
}
