/*
 * Wraps a GSymbol as an ISymbol script object. All of its behaviour is inherited from
 * RotatableScriptObject.
 */
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Ink;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;

namespace Symbols
{
    class ScriptSymbol : RotatableScriptObject, ISymbol
    {
        private object symbol;

        public ScriptSymbol(GSymbol sGObject) : base(sGObject)
        {
            symbol = sGObject;
        }
    }
}
