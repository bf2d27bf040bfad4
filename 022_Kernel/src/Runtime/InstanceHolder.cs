/*
 * Keeps one untyped static object, with a null check and an accessor that casts it.
 */
using System;
using Kernel.Runtime;

namespace Kernel.Runtime
{
    class InstanceHolder
    {
        private static Object instance;
        internal static void Initialize()
        {
        }
        internal static Boolean IsInstanceMissing()
        {
            return instance == null;
        }
        internal static InstanceHolder GetInstance()
        {
            // A null instance casts to null, and an object of any other type throws
            // InvalidCastException.
            return (InstanceHolder)instance;
        }
    }
}
