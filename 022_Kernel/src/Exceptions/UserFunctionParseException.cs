/*
 * Exception carrying a message plus two public, writable fields, wrongWord and isLast; the
 * parameterless constructor leaves wrongWord empty and isLast false.
 */
using System;

namespace Kernel.Exceptions
{
    public class UserFunctionParseException : Exception
    {
        public UserFunctionParseException()
        {
            wrongWord = "";
        }

        public UserFunctionParseException(string message, string _wrongWord, bool _isLast) : base(message)
        {
            wrongWord = "";
            wrongWord = _wrongWord;
            isLast = _isLast;
        }

        public string wrongWord;
        public bool isLast;
    }
}
