/*
 * Script wrapper for a GNetControl; it adds no members and relies entirely on
 * ScriptAbstracGObject.
 */
using Kernel;
using Kernel.Messages;
using Kernel.Helpers;

using Graphics.Objects.ScriptObjects;
using Graphics.Objects;

namespace NetControlScripts
{
    class NetControlScript : ScriptAbstracGObject, INetControl
    {
        public NetControlScript(GNetControl obj) : base(obj)
        { }
    }
}
