/*
 * Wraps a GPolygon for scripts. It adds no members beyond those inherited from ScriptBaseObject
 * and its interfaces.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace PolygonScripts
{
    internal class PolygonScript : ScriptBaseObject
	,
	
	
	
	
	IPolygon

	
	,
	
	
	
	IAbstractGObjectRotatable

	
	,
	
	
	IAbstractGObject

	{
		private object polygonObject;

		public PolygonScript(
			
			GPolygon polygon)
			:
			
			base(
				
				polygon)
		{
polygonObject =
polygon;
		}
	}
}
