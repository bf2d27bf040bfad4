/*
 * Wraps a GEllipse for scripts, handing it to RotatableScriptObject's constructor while also
 * keeping its own typed reference to it.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;
#nullable disable
namespace EllipseScripts
{
  internal class EllipseScript : RotatableScriptObject, IEllipse, IAbstractGObjectRotatable, IAbstractGObject
  {
    private GEllipse gObject;

    public EllipseScript(GEllipse gObject)
      : base(gObject)
    {
      this.gObject = gObject;
    }
  }
}
