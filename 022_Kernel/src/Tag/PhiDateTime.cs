using System;

namespace Kernel.Tag
{
    /// <summary>
    /// A date and time of the script values: ScriptVar converts to it and does its date
    /// arithmetic on the wrapped DateTime.
    /// </summary>
    public struct PhiDateTime
    {
        internal DateTime _inner;
    }
}
