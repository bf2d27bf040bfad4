/*
 * Wraps a GNetControl for scripting; every member comes from the shared script base class.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace NetControlScripts
{
    internal class NetControlScript : ScriptAbstracGObject, INetControl
    {
        public  NetControlScript(GNetControl netControl) : base(netControl) {}
    }
}
