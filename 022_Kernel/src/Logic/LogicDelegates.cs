namespace Kernel.Logic
{
    /// <summary>Rewrites one line of a logical unit's source while it is parsed.</summary>
    public delegate string ParseLineHandler(string expr);

    /// <summary>Receives the object created from a compiled logic class when it is loaded.</summary>
    public delegate void ClassLoadDelegate(object compiledObject);

    /// <summary>Told each time a logical compiler has built its source.</summary>
    public delegate void MsgHandler(ILogicalCompiler compiler);
}
