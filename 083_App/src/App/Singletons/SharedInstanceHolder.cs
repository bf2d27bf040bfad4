namespace App.Singletons
{
    internal class SharedInstanceHolder
    {
        internal static bool HasNoInstance()
        {
	        // Checks only for null, so a stored object of any type counts as an instance.
	        return SharedInstance == null;
        }
        internal static SharedInstanceHolder GetInstance()
        {
	        // A null field returns null, and an object of any other type throws
	        // InvalidCastException.
	        return (SharedInstanceHolder)SharedInstance;
        }

        // Fields
        internal static object SharedInstance;
    }
}
