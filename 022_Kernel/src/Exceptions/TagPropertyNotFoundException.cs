/*
 * Exception carrying a tag name beside its message; the constructor sets the name once and TagName
 * only reads it back.
 */
using System;

namespace Kernel.Exceptions
{
    public class TagPropertyNotFoundException : Exception
    {
        private string tagName;

        public TagPropertyNotFoundException(string tagName, string message) : base(message)
        {
            this.tagName = tagName;
        }

        public string TagName
        {
            get
            {
                return tagName;
            }
        }
    }
}
