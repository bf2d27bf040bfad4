/*
 * Appends and slices generic arrays through extension methods: Add returns a new combined array,
 * while Split copies a range and logs a bad range before rethrowing.
 */
using System;
using System.Collections.Generic;

namespace Kernel.Helpers
{
    public static class ArrayExtensions
    {
        public static T[] Add<T>(this T[] buffer, T[] bytesToAdd) {
            // The old length is the offset where appended items start, e.g. [1,2] plus [3] copies
            // 3 into index 2, giving [1,2,3].
            int srcIndex = buffer.Length;

            // Resize puts the new array into the local parameter only, so callers must keep the
            // returned array.
            Array.Resize(ref buffer, buffer.Length + bytesToAdd.Length);
            bytesToAdd.CopyTo(buffer, srcIndex);

            return buffer;
        }

        public static T[] Split<T>(this T[] buffer, int indexStart, int length) {
            T[] split = new T[length];
            // If the range is out of bounds, the details go to the console and the exception is
            // rethrown to the caller.
            try {
                Array.Copy(buffer, indexStart, split, 0, length);
            } catch (Exception ex) {
                Console.WriteLine("An expcetion was thrown while splitting the package");
                Console.WriteLine(">> Buffer");
                Console.WriteLine(">> Buffer Size = {0}", buffer.Length);
                Console.WriteLine(">> Start Index = {0}", indexStart);
                Console.WriteLine(">> Length = {0}", length);
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                throw;
            }
            return split;
        }
    }
}
