/*
 * Exposes System.String operations as public static methods of an abstract class, so callers reach
 * them without an instance and without calling String directly. Most methods carry a DrasaLin
 * attribute whose first argument spells out a signature and whose second is an identifier string;
 * GetType and GetTypeCode at the end carry none. Static String members are forwarded unchanged,
 * while instance members take the target string as a leading source parameter and call the member
 * on it. The methods share no state and need no call order. Only Concat(object) adds logic of its
 * own: it expands primitive arrays and lists element by element before concatenating.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaDex.Libs
{
    /***使用类来实现函数库****/
    /// <summary>
    /// 系统函数库类.
    /// </summary>
    [BriteDex()]
    public abstract class SVString
    {

        /// <summary>
        /// 比较字符串对象
        /// </summary>
        /// <param name="strA"></param>
        /// <param name="strB"></param>
        /// <returns></returns>
        [DrasaLin("int Compare(string strA, string strB)", "ZentaDex_PHIString_Compare1")]
        public static int Compare(string strA, string strB)
        {

            // String.Compare(string, string) compares with the current culture and returns a
            // negative, zero or positive int. A null sorts before any string, and two nulls
            // compare equal.
            return String.Compare(strA, strB);
        }

        /// <summary>
        /// 排序字符串，
        /// </summary>
        /// <param name="strA"></param>
        /// <param name="strB"></param>
        /// <param name="ignoreCase">是否忽略大小写</param>
        /// <returns></returns>
        [DrasaLin("int Compare(string strA, string strB, bool ignoreCase)", "ZentaDex_PHIString_Compare2")]
        public static int Compare(string strA, string strB, bool ignoreCase)
        {

            // With ignoreCase true, letter case is ignored under the current culture, so
            // Compare("abc", "ABC", true) gives 0. With false, the call behaves like the
            // two-argument overload.
            return String.Compare(strA, strB, ignoreCase);
        }


        /// <summary>
        /// 排序字符串，
        /// </summary>
        /// <param name="strA"></param>
        /// <param name="strB"></param>
        /// <returns></returns>
        [DrasaLin("int Compare(string strA, int indexA, string strB, int indexB, int length)", "ZentaDex_PHIString_Compare3")]
        public static int Compare(string strA, int indexA, string strB, int indexB, int length)
        {

            // Compares at most length characters, starting at indexA in strA and at indexB in
            // strB. For example, Compare("xabc", 1, "abcd", 0, 3) compares "abc" with "abc" and
            // returns 0. A negative index or length throws ArgumentOutOfRangeException.
            return String.Compare(strA, indexA, strB, indexB, length);
        }

        /// <summary>
        /// 排序字符串，
        /// </summary>
        /// <param name="strA"></param>
        /// <param name="strB"></param>
        /// <returns></returns>
        [DrasaLin("int Compare(string strA, int indexA, string strB, int indexB, int length, bool ignoreCase)", "ZentaDex_PHIString_Compare4")]
        public static int Compare(string strA, int indexA, string strB, int indexB, int length, bool ignoreCase)
        {

            // Same windowed comparison as the overload above, with case sensitivity chosen by
            // ignoreCase.
            return String.Compare(strA, indexA, strB, indexB, length, ignoreCase);
        }


        /// <summary>
        /// The identifiers here end in 2 for the two-string overload and in 1 for the five-argument
        /// one, so they do not follow declaration order. The attribute text, not the position in
        /// the file, pairs each identifier with its method.
        /// </summary>
        [DrasaLin("int CompareOrdinal(string strA, string strB)", "ZentaDex_PHIString_CompareOrdinal2")]
        public static int CompareOrdinal(string strA, string strB)
        {

            // Ordinal comparison works on UTF-16 code unit values with no culture rules. "a" (97)
            // against "B" (66) therefore gives a positive result.
            return String.CompareOrdinal(strA, strB);
        }


        [DrasaLin("int CompareOrdinal(string strA, int indexA, string strB, int indexB, int length)", "ZentaDex_PHIString_CompareOrdinal1")]
        public static int CompareOrdinal(string strA, int indexA, string strB, int indexB, int length)
        {

            // Ordinal comparison of the length-character windows that start at indexA and indexB.
            // No culture or case folding is applied.
            return String.CompareOrdinal(strA, indexA, strB, indexB, length);
        }



        /// <summary>
        /// 多个任意元素之间的拼接
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [DrasaLin("string Concat(object[] args)", "ZentaDex_PHIString_Concat5")]
        public static string Concat(object[] args)
        {
            // Each element is converted with ToString and appended in order, and a null element
            // contributes nothing. new object[]{1, "x", null, 2.5} yields "1x2.5" under a culture
            // that writes a dot as the decimal separator.
            return String.Concat(args);
        }

        /// <summary>
        /// 集合中元素的拼接
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        [DrasaLin("string Concat(IEnumerable<T> values)", "ZentaDex_PHIString_Concat6")]
        public static string Concat(IEnumerable<object> values)
        {
            // Binds to the generic String.Concat<T> with T as object and appends each element's
            // text in enumeration order. An empty sequence gives an empty string.
            return String.Concat(values);
        }


        /// <summary>
        /// 单个任意元素
        /// </summary>
        /// <param name="arg0"></param>
        /// <returns></returns>
        [DrasaLin("string Concat(object arg0)", "ZentaDex_PHIString_Concat1")]
        public static string Concat(object arg0)
        {

            // arrayList8 stays null until one of the type probes below matches. Each later probe
            // runs only while it is still null, so the first matching type decides the result.
            // String.Concat never returns null, so a match stops every later probe, even for an
            // empty array.
            string arrayList8 = null;

            bool[] arrBool=  arg0 as bool[];
            // The `as` casts give null both for a null arg0 and for any other type, so a null arg0
            // falls through every probe. Cast<object> boxes the elements so that the
            // IEnumerable<object> overload appends each element's text. Without it, the array
            // would be passed as one object and its own ToString would be used. new bool[]{true,
            // false} becomes "TrueFalse".
            if (arrBool != null)
                arrayList8 = String.Concat(arrBool.Cast<object>());

            // The elements are written back to back with no separator, so new byte[]{1, 2, 3}
            // gives "123".
            byte[] arrByte = arg0 as byte[];
            if (arrayList8 == null && arrByte != null)
                arrayList8 = String.Concat(arrByte.Cast<object>());

            // Each char's ToString is that character, so new char[]{'h', 'i'} gives "hi".
            char[] arrChar = arg0 as char[];
            if (arrayList8 == null && arrChar != null)
                arrayList8 = String.Concat(arrChar.Cast<object>());

            // decimal elements go through ToString under the current culture, so the decimal
            // separator depends on the thread culture.
            decimal[] arrDecimal = arg0 as decimal[];
            if (arrayList8 == null && arrDecimal != null)
                arrayList8 = String.Concat(arrDecimal.Cast<object>());

            // double values are formatted with the current culture too: {1.5, 2} gives "1.52" with
            // a dot separator and "1,52" with a comma separator.
            double[] arrDouble = arg0 as double[];
            if (arrayList8 == null && arrDouble != null)
                arrayList8 = String.Concat(arrDouble.Cast<object>());

            // float arrays follow the same per-element, culture-dependent formatting as double.
            float[] arrFloat = arg0 as float[];
            if (arrayList8 == null && arrFloat != null)
                arrayList8 = String.Concat(arrFloat.Cast<object>());

            // Number boundaries are lost: {12, 3} and {1, 23} both produce "123".
            int[] arrInt = arg0 as int[];
            if (arrayList8 == null && arrInt != null)
                arrayList8 = String.Concat(arrInt.Cast<object>());

            // long arrays are expanded the same way as int arrays.
            long[] arrLong = arg0 as long[];
            if (arrayList8 == null && arrLong != null)
                arrayList8 = String.Concat(arrLong.Cast<object>());

            // short arrays are the last array type probed before the List<T> checks.
            short[] arrShort = arg0 as short[];
            if (arrayList8 == null && arrShort != null)
                arrayList8 = String.Concat(arrShort.Cast<object>());




            // From here the same probing is repeated for List<T> of each primitive type. A
            // List<bool> of {false} becomes "False".
            List<bool> arrBoolList = arg0 as List<bool>;
            if (arrayList8 == null && arrBoolList != null)
                arrayList8 = String.Concat(arrBoolList.Cast<object>());

            // Only an object that is a List<byte> matches here; other collection types of byte
            // reach the fallback.
            List<byte> arrBoolByteList = arg0 as List<byte>;
            if (arrayList8 == null && arrBoolByteList != null)
                arrayList8 = String.Concat(arrBoolByteList.Cast<object>());

            // List<char> joins its characters directly, so a list of 'o' and 'k' gives "ok".
            List<char> arrBoolCharList = arg0 as List<char>;
            if (arrayList8 == null && arrBoolCharList != null)
                arrayList8 = String.Concat(arrBoolCharList.Cast<object>());


            // List<decimal> elements are formatted with the current culture.
            List<decimal> arrBoolDecimalList = arg0 as List<decimal>;
            if (arrayList8 == null && arrBoolDecimalList != null)
                arrayList8 = String.Concat(arrBoolDecimalList.Cast<object>());

            // List<float> is probed before List<int>, List<long> and List<short>; List<double>
            // comes last.
            List<float> arrBoolFloatList = arg0 as List<float>;
            if (arrayList8 == null && arrBoolFloatList != null)
                arrayList8 = String.Concat(arrBoolFloatList.Cast<object>());

            // A List<int> of {4, 5} becomes "45".
            List<int> arrBoolIntList = arg0 as List<int>;
            if (arrayList8 == null && arrBoolIntList != null)
                arrayList8 = String.Concat(arrBoolIntList.Cast<object>());


            // List<long> is expanded element by element like List<int>.
            List<long> arrBoolLongList = arg0 as List<long>;
            if (arrayList8 == null && arrBoolLongList != null)
                arrayList8 = String.Concat(arrBoolLongList.Cast<object>());

            // List<short> is expanded element by element like the other integer lists.
            List<short> arrBoolShortList = arg0 as List<short>;
            if (arrayList8 == null && arrBoolShortList != null)
                arrayList8 = String.Concat(arrBoolShortList.Cast<object>());


            // List<double> is the last collection probe before the fallback.
            List<double> arrBoolDoubleList = arg0 as List<double>;
            if (arrayList8 == null && arrBoolDoubleList != null)
                arrayList8 = String.Concat(arrBoolDoubleList.Cast<object>());



            // Fallback for every unmatched case: String.Concat(object) returns an empty string for
            // null and arg0.ToString() otherwise. 42 gives "42", and an array of an unprobed
            // element type gives that array's own ToString text.
            if (arrayList8 == null)
                arrayList8 = String.Concat(arg0);

            // The value returned is never null, because every branch assigns a String.Concat
            // result.
            return arrayList8;

        }


        /// <summary>
        /// 两个字符拼接
        /// </summary>
        /// <param name="arg0"></param>
        /// <param name="arg1"></param>
        /// <returns></returns>
        [DrasaLin("string Concat(object arg0, object arg1)", "ZentaDex_PHIString_Concat2")]
        public static string Concat(object arg0, object arg1)
        {
            // Each argument is converted with ToString and a null counts as empty. Concat(1, 2)
            // gives "12", not 3, and Concat("a", null) gives "a".
            return String.Concat(arg0, arg1);
        }


        /// <summary>
        ///  三个字符拼接
        /// </summary>
        /// <param name="arg0"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <returns></returns>
        [DrasaLin("string Concat(object arg0, object arg1, object arg2)", "ZentaDex_PHIString_Concat3")]
        public static string Concat(object arg0, object arg1, object arg2)
        {
            // Three objects are appended in argument order, with nulls contributing nothing.
            return String.Concat(arg0, arg1, arg2);
        }

        /// <summary>
        ///  四个字符拼接
        /// </summary>
        /// <param name="arg0"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <returns></returns>
        [DrasaLin("string Concat(object arg0, object arg1, object arg2, object arg3)", "ZentaDex_PHIString_Concat4")]
        public static string Concat(object arg0, object arg1, object arg2, object arg3)
        {
            // Four objects are appended in argument order, with nulls contributing nothing.
            return String.Concat(arg0, arg1, arg2, arg3);
        }





        /// <summary>
        /// This method has no documentation comment. It takes one string and returns a string built
        /// from it.
        /// </summary>
        [DrasaLin("string Copy(string str)", "ZentaDex_PHIString_Copy")]
        public static string Copy(string str)
        {
            // String.Clone returns the same instance, and a string's ToString returns itself, so
            // the result is the reference that was passed in. A null str throws
            // NullReferenceException here.
            return str.Clone().ToString();
        }


        /// <summary>
        /// This method hides no instance state; both strings come in as arguments.
        /// </summary>
        [DrasaLin("bool Equals(string a, string b)", "ZentaDex_PHIString_Equals")]
        public static bool Equals(string a, string b)
        {
            // Ordinal, case-sensitive equality: "a" and "A" are not equal. Two nulls give true,
            // and a single null gives false.
            return String.Equals(a, b);
        }




        #region PHIString.Format

        /// <summary>
        /// The Format overloads replace numbered placeholders with the arguments in order.
        /// </summary>
        [DrasaLin("string Format(string format, object arg0)", "ZentaDex_PHIString_Format1")]
        public static string Format(string format, object arg0)
        {
            // Format("n={0}", 5) gives "n=5". A null format throws ArgumentNullException, and a
            // placeholder such as {1} with only one argument throws FormatException.
            return String.Format(format, arg0);
        }

        [DrasaLin("string Format(string format, object arg0, object arg1)", "ZentaDex_PHIString_Format2")]
        public static string Format(string format, object arg0, object arg1)
        {
            // Placeholders {0} and {1} take arg0 and arg1; a placeholder may repeat, so "{0}{0}"
            // uses arg0 twice.
            return String.Format(format, arg0, arg1);
        }

        [DrasaLin("string Format(string format, object arg0, object arg1, object arg2)", "ZentaDex_PHIString_Format3")]
        public static string Format(string format, object arg0, object arg1, object arg2)
        {
            // Placeholders {0} to {2} map to the three arguments; any higher index throws
            // FormatException.
            return String.Format(format, arg0, arg1, arg2);
        }


        [DrasaLin("string Format(string format, object[] args)", "ZentaDex_PHIString_Format4")]
        public static string Format(string format, object[] args)
        {
            // The array elements fill {0}, {1} and so on by position. Numbers are formatted with
            // the current culture.
            return String.Format(format, args);
        }

        #endregion





        /// <summary>
        /// Intern and IsInterned work on the runtime's process-wide string intern pool.
        /// </summary>
        [DrasaLin("string Intern(string str)", "ZentaDex_PHIString_Intern")]
        public static string Intern(string str)
        {
            // Returns the pooled instance equal to str, adding str to the pool first if no equal
            // string is there. A null str throws ArgumentNullException.
            return String.Intern(str);
        }

        /// <summary>
        /// Despite the Is prefix, this returns a string, not a bool.
        /// </summary>
        [DrasaLin("string IsInterned(string str)", "ZentaDex_PHIString_IsInterned")]
        public static string IsInterned(string str)
        {
            // Returns the pooled reference when an equal string is interned, and null otherwise;
            // it never adds to the pool.
            return String.IsInterned(str);
        }



        /// <summary>
        /// IsNullOrEmpty and IsNullOrWhiteSpace are the only checks here that accept null input
        /// without throwing.
        /// </summary>
        [DrasaLin("bool IsNullOrEmpty(string value)", "ZentaDex_PHIString_IsNullOrEmpty")]
        public static bool IsNullOrEmpty(string value)
        {
            // True only for null or a zero-length string; " " gives false.
            return String.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Extends the empty check to strings made only of whitespace.
        /// </summary>
        [DrasaLin("bool IsNullOrWhiteSpace(string value)", "ZentaDex_PHIString_IsNullOrWhiteSpace")]
        public static bool IsNullOrWhiteSpace(string value)
        {
            // Also true when every character is whitespace, so " \t" gives true while " a" gives
            // false.
            return String.IsNullOrWhiteSpace(value);
        }


        #region PHIString.Join
        /// <summary>
        /// Join places the separator between elements only, never before the first or after the
        /// last.
        /// </summary>
        [DrasaLin("string Join(string separator, object[] values)", "ZentaDex_PHIString_Join1")]
        public static string Join(string separator, object[] values)
        {
            // Null elements become empty text, so Join(",", new object[]{1, null, 3}) gives
            // "1,,3". A null separator acts as an empty one.
            return String.Join(separator, values);
        }

        /// <summary>
        /// Accepts any sequence of objects, such as a List&lt;object&gt;.
        /// </summary>
        [DrasaLin("string Join(string separator, IEnumerable<object> values)", "ZentaDex_PHIString_Join2")]
        public static string Join(string separator, IEnumerable<object> values)
        {
            // Each element's ToString is used, in enumeration order; an empty sequence gives an
            // empty string.
            return String.Join(separator, values);
        }

        /// <summary>
        /// Joins only a slice of the value array.
        /// </summary>
        [DrasaLin("string Join(string separator, string[] value, int startIndex, int count)", "ZentaDex_PHIString_Join3")]
        public static string Join(string separator, string[] value,int startIndex, int count)
        {
            // Joins value[startIndex] through value[startIndex + count - 1]. {"a", "b", "c", "d"}
            // with startIndex 1, count 2 and "-" gives "b-c". A range past the array end throws
            // ArgumentOutOfRangeException.
            return String.Join(separator, value, startIndex,count);
        }

        #endregion





        #region PHIString.实例方法


        /// <summary>
        /// From here each method takes the target string as its first argument and calls the
        /// instance member on it, so a null source throws NullReferenceException.
        /// </summary>
        [DrasaLin("object Clone(string value)", "ZentaDex_PHIString_Clone")]
        public static object Clone(string value)
        {
            // String.Clone returns the same instance, typed as object.
            return value.Clone();
        }


        /// <summary>
        /// Contains compares ordinally, so it is case-sensitive.
        /// </summary>
        [DrasaLin("bool Contains(string source, string value)", "ZentaDex_PHIString_Contains")]
        public static bool Contains(string source, string value)
        {
            // Ordinal, case-sensitive search: Contains("Hello", "hell") is false, and an empty
            // value always gives true.
            return source.Contains(value);
        }


        /// <summary>
        /// This is the only wrapper whose return type differs from the String member it calls.
        /// </summary>
        [DrasaLin("char[] CopyTo(string source, int sourceIndex, char[] destination, int destinationIndex, int count)", "ZentaDex_PHIString_CopyTo")]
        public static Char[] CopyTo(string source, int sourceIndex, Char[] destination, int destinationIndex, int count)
        {
            // String.CopyTo returns nothing and writes into destination in place.
            source.CopyTo(sourceIndex, destination, destinationIndex, count);
            // The same destination array is handed back so callers get a value. Copying "hello"
            // from index 1, count 3, into a char[5] at index 0 leaves 'e', 'l', 'l' in its first
            // three slots.
            return destination;
        }

        /// <summary>
        /// EndsWith uses a culture-sensitive comparison.
        /// </summary>
        [DrasaLin("bool EndsWith(string source, string value)", "ZentaDex_PHIString_EndsWith")]
        public static bool EndsWith(string source, string value)
        {
            // Uses the current culture's comparison, and an empty value returns true.
            return source.EndsWith(value);
        }





        /// <summary>
        /// The hash is taken from the string's content.
        /// </summary>
        [DrasaLin("int GetHashCode(string source)", "ZentaDex_PHIString_GetHashCode")]
        public static int GetHashCode(string source)
        {
            // Equal strings give equal hash codes within the running process.
            return source.GetHashCode();
        }


        #region PHIString.IndexOf


        /// <summary>
        /// The IndexOf overloads return -1 when nothing is found.
        /// </summary>
        [DrasaLin("int IndexOf(string source, string value)", "ZentaDex_PHIString_IndexOf1")]
        public static int IndexOf(string source, string value)
        {
            // Culture-sensitive search returning the first match index, or -1. An empty value
            // returns 0.
            return source.IndexOf(value);
        }



        /// <summary>
        /// The search starts at startIndex and moves toward the end.
        /// </summary>
        [DrasaLin("int IndexOf(string source, string value, int startIndex)", "ZentaDex_PHIString_IndexOf2")]
        public static int IndexOf(string source, string value, int startIndex)
        {
            // The search starts at startIndex, which may equal source.Length; IndexOf("abcabc",
            // "a", 1) gives 3.
            return source.IndexOf(value, startIndex);
        }

        /// <summary>
        /// Only a window of count characters is searched.
        /// </summary>
        [DrasaLin("int IndexOf(string source, string value, int startIndex, int count)", "ZentaDex_PHIString_IndexOf3")]
        public static int IndexOf(string source, string value, int startIndex, int count)
        {
            // Only count characters from startIndex are examined: IndexOf("abcabc", "a", 1, 2)
            // searches "bc" and returns -1.
            return source.IndexOf(value, startIndex, count);
        }



        /// <summary>
        /// Unlike the string overloads above, the char overloads compare ordinally.
        /// </summary>
        [DrasaLin("int IndexOf(string source, char value)", "ZentaDex_PHIString_IndexOf4")]
        public static int IndexOf(string source, char value)
        {
            // Ordinal search for one character, so IndexOf("abc", 'B') is -1.
            return source.IndexOf(value);
        }



        /// <summary>
        /// The search starts at startIndex and moves forward.
        /// </summary>
        [DrasaLin("int IndexOf(string source, char value, int startIndex)", "ZentaDex_PHIString_IndexOf5")]
        public static int IndexOf(string source, char value, int startIndex)
        {
            // IndexOf("banana", 'a', 2) gives 3.
            return source.IndexOf(value, startIndex);
        }

        /// <summary>
        /// The window runs from startIndex through startIndex + count - 1.
        /// </summary>
        [DrasaLin("int IndexOf(string source, char value, int startIndex, int count)", "ZentaDex_PHIString_IndexOf6")]
        public static int IndexOf(string source, char value, int startIndex, int count)
        {
            // Searches positions startIndex to startIndex + count - 1; a window past the end
            // throws ArgumentOutOfRangeException.
            return source.IndexOf(value, startIndex, count);
        }


        #endregion




        #region PHIString.IndexOfAny

        /// <summary>
        /// IndexOfAny looks for any one of several characters at once.
        /// </summary>
        [DrasaLin("int IndexOfAny(string source, char[] anyOf)", "ZentaDex_PHIString_IndexOfAny1")]
        public static int IndexOfAny(string source, Char[] anyOf)
        {
            // Returns the first position holding any character from anyOf: "hello" with {'o', 'l'}
            // gives 2. A null anyOf throws ArgumentNullException.
            return source.IndexOfAny(anyOf);
        }



        /// <summary>
        /// The search starts at startIndex and moves forward.
        /// </summary>
        [DrasaLin("int IndexOfAny(string source, char[] anyOf, int startIndex)", "ZentaDex_PHIString_IndexOfAny2")]
        public static int IndexOfAny(string source, Char[] anyOf, int startIndex)
        {
            // Starts the search at startIndex, so "hello" with {'l'} from index 3 gives 3.
            return source.IndexOfAny(anyOf, startIndex);
        }

        /// <summary>
        /// The window covers count characters from startIndex.
        /// </summary>
        [DrasaLin("int IndexOfAny(string source, char[] anyOf, int startIndex, int count)", "ZentaDex_PHIString_IndexOfAny3")]
        public static int IndexOfAny(string source, Char[] anyOf, int startIndex, int count)
        {
            // Limits the search to count characters from startIndex.
            return source.IndexOfAny(anyOf, startIndex, count);
        }


        #endregion








        /// <summary>
        /// Insert returns a new string; source itself is unchanged.
        /// </summary>
        [DrasaLin("string Insert(string source, int startIndex, string value)", "ZentaDex_PHIString_Insert")]
        public static string Insert(string source, int startIndex, string value)
        {
            // startIndex may range from 0 to source.Length: Insert("abc", 1, "X") gives "aXbc". A
            // null value throws ArgumentNullException.
            return source.Insert(startIndex, value);
        }


        /// <summary>
        /// IsNormalized checks Unicode normalization without changing the string.
        /// </summary>
        [DrasaLin("bool IsNormalized(string source)", "ZentaDex_PHIString_IsNormalized")]
        public static bool IsNormalized(string source)
        {
            // Checks against Unicode normalization form C, the default of the parameterless
            // overload.
            return source.IsNormalized();
        }








        #region PHIString.LastIndexOf

        /// <summary>
        /// The LastIndexOf overloads search backward from the end or from startIndex.
        /// </summary>
        [DrasaLin("int LastIndexOf(string source, char value)", "ZentaDex_PHIString_LastIndexOf4")]
        public static int LastIndexOf(string source, char value)
        {
            // Ordinal search for the last occurrence: LastIndexOf("banana", 'a') gives 5.
            return source.LastIndexOf(value);
        }



        /// <summary>
        /// startIndex is where the backward search begins.
        /// </summary>
        [DrasaLin("int LastIndexOf(string source, char value, int startIndex)", "ZentaDex_PHIString_LastIndexOf5")]
        public static int LastIndexOf(string source, char value, int startIndex)
        {
            // Searches backward from startIndex toward index 0: LastIndexOf("abcabc", 'a', 2)
            // gives 0.
            return source.LastIndexOf(value, startIndex);
        }

        /// <summary>
        /// The backward window covers count characters ending at startIndex.
        /// </summary>
        [DrasaLin("int LastIndexOf(string source, char value, int startIndex, int count)", "ZentaDex_PHIString_LastIndexOf6")]
        public static int LastIndexOf(string source, char value, int startIndex, int count)
        {
            // Examines positions startIndex - count + 1 to startIndex, so count must not exceed
            // startIndex + 1.
            return source.LastIndexOf(value, startIndex, count);
        }





        /// <summary>
        /// The string overloads of LastIndexOf are culture-sensitive.
        /// </summary>
        [DrasaLin("int LastIndexOf(string source, string value)", "ZentaDex_PHIString_LastIndexOf1")]
        public static int LastIndexOf(string source, string value)
        {
            // Culture-sensitive backward search for the start of the last match:
            // LastIndexOf("abcabc", "bc") gives 4.
            return source.LastIndexOf(value);
        }



        /// <summary>
        /// The backward search begins at startIndex.
        /// </summary>
        [DrasaLin("int LastIndexOf(string source, string value, int startIndex)", "ZentaDex_PHIString_LastIndexOf2")]
        public static int LastIndexOf(string source, string value, int startIndex)
        {
            // Only matches lying entirely at or before startIndex are found.
            return source.LastIndexOf(value, startIndex);
        }

        /// <summary>
        /// The backward window covers count characters ending at startIndex.
        /// </summary>
        [DrasaLin("int LastIndexOf(string source, string value, int startIndex, int count)", "ZentaDex_PHIString_LastIndexOf3")]
        public static int LastIndexOf(string source, string value, int startIndex, int count)
        {
            // The window is the count characters ending at startIndex, searched backward.
            return source.LastIndexOf(value, startIndex, count);
        }

        #endregion








        #region PHIString.LastIndexOfAny

        /// <summary>
        /// LastIndexOfAny searches backward for any of several characters.
        /// </summary>
        [DrasaLin("int LastIndexOfAny(string source, char[] anyOf)", "ZentaDex_PHIString_LastIndexOfAny1")]
        public static int LastIndexOfAny(string source, Char[] anyOf)
        {
            // Returns the last position holding any character in anyOf: "hello" with {'l', 'h'}
            // gives 3.
            return source.LastIndexOfAny(anyOf);
        }


        /// <summary>
        /// The backward search begins at startIndex.
        /// </summary>
        [DrasaLin("int LastIndexOfAny(string source, char[] anyOf, int startIndex)", "ZentaDex_PHIString_LastIndexOfAny2")]
        public static int LastIndexOfAny(string source, Char[] anyOf, int startIndex)
        {
            // Searches backward starting at startIndex.
            return source.LastIndexOfAny(anyOf, startIndex);
        }

        /// <summary>
        /// The backward window covers count characters ending at startIndex.
        /// </summary>
        [DrasaLin("int LastIndexOfAny(string source, char[] anyOf, int startIndex, int count)", "ZentaDex_PHIString_LastIndexOfAny3")]
        public static int LastIndexOfAny(string source, Char[] anyOf, int startIndex, int count)
        {
            // Searches the count characters ending at startIndex, moving backward.
            return source.LastIndexOfAny(anyOf, startIndex, count);
        }

        #endregion
        /// <summary>
        /// Normalize returns a new string in normalized form.
        /// </summary>
        [DrasaLin("string Normalize(string source)", "ZentaDex_PHIString_Normalize")]
        public static string Normalize(string source)
        {
            // Produces Unicode normalization form C; a string already in that form comes back with
            // the same content.
            return source.Normalize();
        }



        #region PHIString.PadLeft

        /// <summary>
        /// The PadLeft overloads right-align the text within totalWidth.
        /// </summary>
        [DrasaLin("string PadLeft(string source, int totalWidth)", "ZentaDex_PHIString_PadLeft1")]
        public static string PadLeft(string source, int totalWidth)
        {
            // Left-pads with spaces to totalWidth: "7" with width 3 gives "  7". A width no
            // greater than the length returns the text unchanged, and a negative width throws
            // ArgumentOutOfRangeException.
            return source.PadLeft(totalWidth);
        }


        /// <summary>
        /// paddingChar replaces the default space.
        /// </summary>
        [DrasaLin("string PadLeft(string source, int totalWidth, char paddingChar)", "ZentaDex_PHIString_PadLeft2")]
        public static string PadLeft(string source, int totalWidth, char paddingChar)
        {
            // PadLeft("7", 3, '0') gives "007".
            return source.PadLeft(totalWidth, paddingChar);
        }



        #endregion

        #region PHIString.PadRight

        /// <summary>
        /// The PadRight overloads left-align the text within totalWidth.
        /// </summary>
        [DrasaLin("string PadRight(string source, int totalWidth)", "ZentaDex_PHIString_PadRight1")]
        public static string PadRight(string source, int totalWidth)
        {
            // Right-pads with spaces: "ab" with width 4 gives "ab  ".
            return source.PadRight(totalWidth);
        }


        /// <summary>
        /// paddingChar replaces the default space.
        /// </summary>
        [DrasaLin("string PadRight(string source, int totalWidth, char paddingChar)", "ZentaDex_PHIString_PadRight2")]
        public static string PadRight(string source, int totalWidth, char paddingChar)
        {
            // PadRight("ab", 4, '.') gives "ab..".
            return source.PadRight(totalWidth, paddingChar);
        }



        #endregion


        #region PHIString.Remove

        /// <summary>
        /// Remove returns a new string without the removed characters.
        /// </summary>
        [DrasaLin("string Remove(string source, int startIndex)", "ZentaDex_PHIString_Remove1")]
        public static string Remove(string source, int startIndex)
        {
            // Drops everything from startIndex to the end: Remove("abcdef", 2) gives "ab".
            return source.Remove(startIndex);
        }


        /// <summary>
        /// Only count characters starting at startIndex are removed.
        /// </summary>
        [DrasaLin("string Remove(string source, int startIndex, int count)", "ZentaDex_PHIString_Remove2")]
        public static string Remove(string source, int startIndex, int count)
        {
            // Remove("abcdef", 1, 2) gives "adef"; a range past the end throws
            // ArgumentOutOfRangeException.
            return source.Remove(startIndex, count);
        }



        #endregion

        #region PHIString.Replace

        /// <summary>
        /// Every occurrence is replaced, not just the first.
        /// </summary>
        [DrasaLin("string Replace(string source, string oldValue, string newValue)", "ZentaDex_PHIString_Replace1")]
        public static string Replace(string source, string oldValue, string newValue)
        {
            // Replaces all non-overlapping occurrences, and a null newValue deletes them. An empty
            // oldValue throws ArgumentException.
            return source.Replace(oldValue, newValue);
        }


        /// <summary>
        /// The char overload swaps single characters only.
        /// </summary>
        [DrasaLin("string Replace(string source, char oldChar, char newChar)", "ZentaDex_PHIString_Replace2")]
        public static string Replace(string source, char oldChar, char newChar)
        {
            // Replace("a-b-c", '-', '+') gives "a+b+c".
            return source.Replace(oldChar, newChar);
        }
        #endregion



        #region PHIString.Split

        /// <summary>
        /// Split breaks the string at each separator character.
        /// </summary>
        [DrasaLin("string[] Split(string source, char[] separator)", "ZentaDex_PHIString_Split1")]
        public static string[] Split(string source, char[] separator)
        {
            // Adjacent separators yield empty entries: "a,,b" split on ',' gives {"a", "", "b"}. A
            // null or empty separator array splits on whitespace.
            return source.Split(separator);
        }


        /// <summary>
        /// count caps how many pieces are returned.
        /// </summary>
        [DrasaLin("string[] Split(string source, char[] separator, int count)", "ZentaDex_PHIString_Split2")]
        public static string[] Split(string source, char[] separator, int count)
        {
            // The last piece keeps the rest of the text: "a,b,c" with ',' and count 2 gives {"a",
            // "b,c"}.
            return source.Split(separator, count);
        }
        #endregion


        /// <summary>
        /// StartsWith uses a culture-sensitive comparison.
        /// </summary>
        [DrasaLin("bool StartsWith(string source, string value)", "ZentaDex_PHIString_StartsWith")]
        public static bool StartsWith(string source, string value)
        {
            // Uses the current culture's comparison, and an empty value returns true.
            return source.StartsWith(value);
        }




        #region PHIString.Substring

        /// <summary>
        /// Substring returns a new string.
        /// </summary>
        [DrasaLin("string Substring(string source, int startIndex)", "ZentaDex_PHIString_Substring1")]
        public static string Substring(string source, int startIndex)
        {
            // Returns the text from startIndex to the end; startIndex equal to Length gives "".
            return source.Substring(startIndex);
        }


        /// <summary>
        /// length characters are taken starting at startIndex.
        /// </summary>
        [DrasaLin("string Substring(string source, int startIndex, int length)", "ZentaDex_PHIString_Substring2")]
        public static string Substring(string source, int startIndex, int length)
        {
            // Substring("abcdef", 2, 3) gives "cde".
            return source.Substring(startIndex, length);
        }
        #endregion



        #region PHIString.ToCharArray

        /// <summary>
        /// The result is a new array, separate from the string.
        /// </summary>
        [DrasaLin("char[] ToCharArray(string source)", "ZentaDex_PHIString_ToCharArray1")]
        public static Char[] ToCharArray(string source)
        {
            // Returns a new array holding every character of source.
            return source.ToCharArray();
        }


        /// <summary>
        /// Only a slice of the string is copied into the array.
        /// </summary>
        [DrasaLin("char[] ToCharArray(string source, int startIndex, int length)", "ZentaDex_PHIString_ToCharArray2")]
        public static Char[] ToCharArray(string source, int startIndex, int length)
        {
            // Copies length characters from startIndex, so "hello" from 1 for 3 gives {'e', 'l',
            // 'l'}.
            return source.ToCharArray(startIndex, length);
        }

        #endregion


        /// <summary>
        /// ToLowerInvariant ignores the current culture.
        /// </summary>
        [DrasaLin("string ToLowerInvariant(string source)", "ZentaDex_PHIString_ToLowerInvariant")]
        public static string ToLowerInvariant(string source)
        {
            // Lowercases with the invariant culture, so the result does not depend on the thread
            // culture.
            return source.ToLowerInvariant();
        }


        /// <summary>
        /// ToLower depends on the thread culture.
        /// </summary>
        [DrasaLin("string ToLower(string source)", "ZentaDex_PHIString_ToLower")]
        public static string ToLower(string source)
        {
            // Lowercases with the current culture, so some letters map differently per culture,
            // for example the Turkish I.
            return source.ToLower();
        }



        /// <summary>
        /// ToUpperInvariant ignores the current culture.
        /// </summary>
        [DrasaLin("string ToUpperInvariant(string source)", "ZentaDex_PHIString_ToUpperInvariant")]
        public static string ToUpperInvariant(string source)
        {
            // Uppercases with the invariant culture.
            return source.ToUpperInvariant();
        }

        /// <summary>
        /// ToUpper depends on the thread culture.
        /// </summary>
        [DrasaLin("string ToUpper(string source)", "ZentaDex_PHIString_ToUpper")]
        public static string ToUpper(string source)
        {
            // Uppercases with the current culture.
            return source.ToUpper();
        }


        /// <summary>
        /// Unlike its neighbours, this method accepts any object, not just a string.
        /// </summary>
        [DrasaLin("string ToString(object source)", "ZentaDex_PHIString_ToString")]
        public static string ToString(object source)
        {
            // Calls the object's own ToString override; a null source throws
            // NullReferenceException.
            return source.ToString();
        }


        #region PHIString.Trim

        /// <summary>
        /// Trim returns a new string with the ends stripped.
        /// </summary>
        [DrasaLin("string Trim(string source)", "ZentaDex_PHIString_Trim1")]
        public static string Trim(string source)
        {
            // Removes leading and trailing whitespace; inner spaces stay.
            return source.Trim();
        }


        /// <summary>
        /// trimChars replaces the default whitespace set.
        /// </summary>
        [DrasaLin("string Trim(string source, char[] trimChars)", "ZentaDex_PHIString_Trim2")]
        public static string Trim(string source, char[] trimChars)
        {
            // Strips any of trimChars from both ends: "xxaxx" with {'x'} gives "a". A null or
            // empty array falls back to whitespace.
            return source.Trim(trimChars);
        }
        #endregion


        /// <summary>
        /// TrimEnd strips characters from the end only.
        /// </summary>
        [DrasaLin("string TrimEnd(string source, char[] trimChars)", "ZentaDex_PHIString_TrimEnd")]
        public static string TrimEnd(string source, char[] trimChars)
        {
            // Trims only the end: "a.." with {'.'} gives "a".
            return source.TrimEnd(trimChars);
        }


        /// <summary>
        /// TrimStart strips characters from the start only.
        /// </summary>
        [DrasaLin("string TrimStart(string source, char[] trimChars)", "ZentaDex_PHIString_TrimStart")]
        public static string TrimStart(string source, char[] trimChars)
        {
            // Trims only the start: "..a" with {'.'} gives "a".
            return source.TrimStart(trimChars);
        }


        #endregion



        /// <summary>
        /// Unlike the other public methods, this one and GetTypeCode carry no DrasaLin attribute.
        /// </summary>
        public static Type GetType(string source)
        {
            // For any non-null string this returns typeof(string); null throws
            // NullReferenceException.
            return source.GetType();
        }

        /// <summary>
        /// This method has no attribute and reads the type code from the string argument.
        /// </summary>
        public static TypeCode GetTypeCode(string source)
        {
            // A string always reports TypeCode.String.
            return source.GetTypeCode();
        }

    }
}
