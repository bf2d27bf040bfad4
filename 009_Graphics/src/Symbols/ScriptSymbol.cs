/*
 * Wraps a GSymbol as a rotatable script object, adding no members of its own.
 */
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;

namespace Symbols
{
   internal class ScriptSymbol : RotatableScriptObject, ISymbol, IAbstractGObjectRotatable, IAbstractGObject
   {
      private object symbol;

      public ScriptSymbol(Graphics.Objects.GSymbol a) : base(a)
      {
         symbol = a;
      }
   }
}
