/*
 * Exception that stores a single name string, exposed read-only through Name, with no base
 * message.
 */
using System;

namespace Errors;

internal class TagEditorException : Exception
{
    private string name;

    public TagEditorException(string name)
    {
        this.name = name;
    }

    public string Name
    {
        get { return name; }
    }
}
