/*
 * Exception type with only a parameterless constructor, so it carries no message.
 */
using System;

namespace Suite
{
    public class CantSaveException : Exception
    {
        public CantSaveException() { }
    }
}
