/*
 * An exception that carries a name, set once by the constructor and readable through Name.
 */
using System;

namespace ConfigurationErrors
{
    internal class ConfigurationException : Exception
    {
        private readonly string name;

        public ConfigurationException(string name)
        {
            this.name = name;
        }

        public string Name => name;
    }
}
