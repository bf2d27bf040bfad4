/*
 * Declares an exception type that carries no message or inner exception.
 */
using System;

namespace Suite
{
    public class CantSaveException : Exception
    {
        public CantSaveException() : base()
        {
        }
    }
}
