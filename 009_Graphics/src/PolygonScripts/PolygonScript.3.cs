/*
 * Wraps a GPolygon for scripts, passing it to the script base and keeping its own typed reference.
 */
using System.Windows;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace PolygonScripts
{
    internal class PolygonScript : ScriptObjectBase, IPolygon, IAbstractGObjectRotatable, IAbstractGObject
    {
        private GPolygon polygon;

        public PolygonScript(GPolygon polygon):base(polygon)
        {
            this.polygon = polygon;
        }
    }
}
