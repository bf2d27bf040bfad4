namespace RecipeEditor.Backend
{
    /// <summary>Defines the <see cref="VolatileFields" /></summary>
    internal class VolatileFields
    {
        /// <summary>
        /// Held as object and cast on each GetInstance call, which returns null while unset, so
        /// callers check IsInstanceMissing first; any other stored type throws
        /// InvalidCastException.
        /// </summary>
        private static object _instance;

        /// <summary>Initialization hook; performs no work.</summary>
        internal static void Initialize()
        {
        }

        /// <summary>Tells whether no shared instance is set.</summary>
        /// <returns>The <see cref="bool"/></returns>
        internal static bool IsInstanceMissing()
            => _instance == null;

        /// <summary>Gets the shared instance.</summary>
        /// <returns>The <see cref="VolatileFields"/></returns>
        internal static VolatileFields GetInstance()
            => (VolatileFields)_instance;
    }
}
