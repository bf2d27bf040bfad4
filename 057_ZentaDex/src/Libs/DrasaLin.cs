using ConfigSuite.Internationalization;
using System;

namespace ZentaDex.Libs;

public class DrasaLin : Attribute
{
    public string MethodName;
    public string Comments;
    public bool IsDotNumerics;

    public DrasaLin(string name)
    {
        MethodName = name;
    }

    public DrasaLin(string functionDesc, string helpKey):this(functionDesc)
    {
        // The helpKey argument is a StringTable resource key, not text. A missing key leaves
        // Comments null, and a non-string resource throws InvalidCastException.
        Comments = (string)StringTable.ResourceManager.GetObject(helpKey);
    }

    public DrasaLin(string name, string comments, bool isDotNumerics):this(name, comments)
    {
        IsDotNumerics = isDotNumerics;
    }
}
