using ConfigSuite.Internationalization;
using System;

namespace Graphics.Objects
{
    /// <summary>
    /// Wyjątek zwracany w przypadku nieprawidłowej nazwy obiektu graficznego.
    /// </summary>
    public class InvalidGraphicObjectNameException : ArgumentException
    {
        /// <summary>
        /// Inicjalizuje instancje klasy
        /// </summary>
        public InvalidGraphicObjectNameException() : base(StringTable.InvalidGraphicObjectNameException_Text) { }

        /// <summary>
        /// Inicjalizuje instancje klasy
        /// </summary>
        /// <param name="message">Message</param>
        public InvalidGraphicObjectNameException(string message) : base(message) { }
    }
}
