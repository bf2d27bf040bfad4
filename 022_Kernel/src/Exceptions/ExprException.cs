/*
 * Exception holding a message plus a line number, which, unlike the message, stays settable after
 * construction.
 */
namespace Kernel.Exceptions
{
    using System;
    public class ExprException : Exception
    {
        private int line;

        public ExprException(int line, string message) : base(message)
        {
            this.line = line;
        }

        public int Line
        {
            get { return line; }
            set { line = value; }
        }
    }
}
