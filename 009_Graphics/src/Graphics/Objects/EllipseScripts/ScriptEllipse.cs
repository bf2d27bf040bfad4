namespace Graphics.Objects.EllipseScripts
{
    /// <summary>
    /// This class is a wrapper to GEllipse class.
    /// It must be used in scripts of graphical objects that are instance of GEllipse class or derived from it.
    /// </summary>
    internal class ScriptEllipse : ScriptRuntime.RotatableScriptObject, Graphics.Objects.ScriptObjects.IEllipse
    {
        /// <summary>
        /// Held as object, so GEllipse members need a cast back.
        /// </summary>
        private object gObject;
        private static object instance;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gObject">The GEllipse that contains this instance of ScriptEllipse</param>
        public ScriptEllipse(Graphics.Objects.GEllipse gObject) : base(gObject)
        {
            this.gObject = gObject;
        }

        internal static bool IsInstanceNull13()
        {
            return instance == null;
        }

        internal static ScriptEllipse GetInstance23()
        {
            // A null slot casts to null; any other non-ScriptEllipse object stored there throws
            // InvalidCastException.
            return (ScriptEllipse)instance;
        }
    }
}
