namespace Graphics.Objects
{
    /// <summary>
    /// An object with a script of its own that the runtime window asks whether it has run and tells to
    /// run its value-changed function (GRuntimeView.RefreshGraphicObjects). Declared nowhere in the
    /// first commit; written from that caller. No object of the sources implements it.
    /// </summary>
    public interface IScriptable
    {
        /// <summary>
        /// The value of one of the script's variables (ScriptManager names them).
        /// </summary>
        string getVarI(string name);

        /// <summary>
        /// Runs one of the script's functions (ScriptManager names them).
        /// </summary>
        void callFunctionI(string name);
    }
}

namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// The names of the IScriptable variables and functions the runtime window uses.
    /// </summary>
    public static class ScriptManager
    {
        /// <summary>
        /// "1" once the object's script has run, "0" before.
        /// </summary>
        public const string CSIsScriptExecuted = "IsScriptExecuted";

        /// <summary>
        /// The function a script runs when a value it reads changes.
        /// </summary>
        public const string CFonValueChanged = "onValueChanged";
    }
}
