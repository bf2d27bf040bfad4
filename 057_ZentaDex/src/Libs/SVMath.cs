/*
 * Moves numeric data between viewer tags and DotNumerics matrix and vector objects, and exposes
 * static arithmetic and geometry functions, each marked with a DrasaLin attribute. The tag
 * converters ask ViewerTagManager for the size of each dimension, treat a size of -1 as an absent
 * dimension, and then reach every element by building an indexed tag name and reading or writing
 * its ValueReal. The arithmetic members pass straight through to System.Math overloads. The
 * geometry functions share one convention: on a negative, NaN or indeterminate input they log an
 * error through RuntimeLogger and return -1. CircleSectorArea and TubeCylinderVolume reuse
 * CircleArea and CylinderVolume for their parts.
 */
using System;
using System.Linq;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using DotNumerics.LinearAlgebra;

using ConfigSuite.Internationalization;

namespace ZentaDex.Libs
{
    /// <summary>
    /// Library to compute common mathematical operations
    /// </summary>
    [BriteDex]
    public abstract class SVMath      
    {

        #region LinearAlgebra Methods

        /// <summary>
        /// Reads a two-dimensional tag into a dense Matrix of the same shape. Returns null when the
        /// tag reports a third dimension or when either the row or the column count is not
        /// positive, so callers must check the result before using it. For a tag "M" with 2 rows
        /// and 3 columns it looks up "M[0,0]", "M[0,1]" and so on up to "M[1,2]": six lookups in
        /// row-major order.
        /// </summary>
        [DrasaLin("Matrix ConvertTagToMatrix(string tagName)", "PHIFunctionLibrary_PHIMath_ConvertTagToMatrix", true)]
        public static Matrix ConvertTagToMatrix(string tagName)
        {
            int row_count = ViewerTagManager.GetTagSize(tagName, 0); //get rows size
            int column_count = ViewerTagManager.GetTagSize(tagName, 1); //get columns size

            // This is checked before the size test, so a tag with a third dimension is refused
            // even when its first two sizes are valid.
            if (ViewerTagManager.GetTagSize(tagName, 2) != -1) //3D vectors not allowed
                return null;

            Matrix result;
            // If the tag has no second dimension, its column count comes back as -1 under the same
            // convention. It then fails this test and yields null rather than a single-column
            // matrix.
            if ((row_count > 0)&&(column_count>0))
            {
                result = new Matrix(row_count, column_count);
                //get values
                for (int row=0; row < row_count; row++)
                    for (int column=0; column < column_count; column++)
                    {
                        // Each element is addressed by its own tag name with zero-based indices;
                        // row 1, column 2 of tag "M" becomes "M[1,2]". The two trailing arguments
                        // are passed unchanged by every converter in this file.
                        ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1},{2}]", tagName, row.ToString(), column.ToString()), 0, false);
                        // A missing element is skipped without warning, so that cell keeps
                        // whatever value the freshly constructed Matrix holds. ValueReal goes
                        // through an explicit double cast before it is stored.
                        if(prop != null)
                            result[row, column] = (double)prop.ValueReal;
                    }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Uses the same reading loop as ConvertTagToMatrix, but the target is a BandMatrix built
        /// with the caller's lower and upper band widths, which are passed on without any check.
        /// The loop still visits every row and column of the tag, so cells outside the band are
        /// also handed to the BandMatrix indexer. Unlike the symmetric and tridiagonal converters,
        /// it accepts a non-square tag as is.
        /// </summary>
        [DrasaLin("BandMatrix ConvertTagToBandMatrix(string tagName,int lowerBandWidth, int upperBandWidth)", "PHIFunctionLibrary_PHIMath_ConvertTagToBandMatrix", true)]
        public static BandMatrix ConvertTagToBandMatrix(string tagName, int lowerBandWidth, int upperBandWidth)
        {
            int row_count = ViewerTagManager.GetTagSize(tagName, 0); //get row size
            int column_count = ViewerTagManager.GetTagSize(tagName, 1); //get columns size
            if (ViewerTagManager.GetTagSize(tagName, 2) != -1) //3D vectors not allowed
                return null;

            BandMatrix result;

            if ((row_count > 0) && (column_count > 0)) 
            {
                result = new BandMatrix(row_count, column_count, lowerBandWidth, upperBandWidth);
                //get values
                for (int row = 0; row < row_count; row++)
                    for (int column = 0; column < column_count; column++)
                    {
                        ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1},{2}]", tagName, row.ToString(), column.ToString()), 0, false);
                        if (prop != null)
                            result[row, column] = (double)prop.ValueReal;
                    }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Builds a square SymmetricBandMatrix from a two-dimensional tag. A non-square tag is not
        /// refused: a warning naming the tag is logged and both sizes are cut to the smaller one. A
        /// 3 by 5 tag therefore becomes a 3 by 3 matrix, and the tag's columns 3 and 4 are never
        /// read. A three-dimensional tag or a non-positive size returns null before any warning is
        /// logged.
        /// </summary>
        [DrasaLin("BandMatrix ConvertTagToSymmetricBandMatrix(string tagName, int bandWidth)", "PHIFunctionLibrary_PHIMath_ConvertTagToSymmetricBandMatrix", true)]
        public static SymmetricBandMatrix ConvertTagToSymmetricBandMatrix(string tagName, int bandWidth)
        {
            int row_count = ViewerTagManager.GetTagSize(tagName, 0); //get row size
            int column_count = ViewerTagManager.GetTagSize(tagName, 1); //get columns size
            if (ViewerTagManager.GetTagSize(tagName, 2) != -1) //3D vectors not allowed
                return null;

            SymmetricBandMatrix result;
            if ((row_count > 0) && (column_count > 0))
            {

                if (row_count != column_count) //because symmetric band matrix must be square
                {
                    // The tag name in the warning drops one leading "@", so "@Data" is reported as
                    // "Data", while "Data" is reported unchanged.
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.DotNumerics_DifferentSizes, tagName.StartsWith("@") ? tagName.Substring(1) : tagName));
                }
                // This runs whether or not the warning fired; for a square tag it leaves both
                // counts as they were.
                row_count = column_count = Math.Min(row_count, column_count);

                result = new SymmetricBandMatrix(row_count, bandWidth);
                //get values
                for (int row = 0; row < row_count; row++)
                    for (int column = 0; column < column_count; column++)
                    {
                        // Every cell of the square is assigned in row-major order through the
                        // symmetric indexer, so both the [r,c] and the [c,r] positions are
                        // written.
                        ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1},{2}]", tagName, row.ToString(), column.ToString()), 0, false);
                        if (prop != null)
                            result[row, column] = (double)prop.ValueReal;
                    }
                return result;

            }
            return null;
        }

        /// <summary>
        /// Follows the same flow as ConvertTagToSymmetricBandMatrix without a band width. It
        /// refuses a three-dimensional tag or a non-positive size with null, warns on a non-square
        /// tag and trims it to its smaller side, then reads the square cell by cell.
        /// </summary>
        [DrasaLin("SymmetricMatrix ConvertTagToSymmetricMatrix(string tagName)", "PHIFunctionLibrary_PHIMath_ConvertTagToSymmetricMatrix", true)]
        public static SymmetricMatrix ConvertTagToSymmetricMatrix(string tagName)
        {
            int row_count = ViewerTagManager.GetTagSize(tagName, 0); //get row size
            int column_count = ViewerTagManager.GetTagSize(tagName, 1); //get columns size
            if (ViewerTagManager.GetTagSize(tagName, 2) != -1) //3D vectors not allowed
                return null;

            SymmetricMatrix result;
            if ((row_count > 0) && (column_count > 0))
            {

                if (row_count != column_count) //because symmetric matrix must be square
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.DotNumerics_DifferentSizes, tagName.StartsWith("@") ? tagName.Substring(1) : tagName));
                }

                row_count = column_count = Math.Min(row_count, column_count);
                // The SymmetricMatrix constructor takes one size, which is why the counts were
                // trimmed to a square first.
                result = new SymmetricMatrix(row_count);
                //get values
                for (int row = 0; row < row_count; row++)
                    for (int column = 0; column < column_count; column++)
                    {
                        ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1},{2}]", tagName, row.ToString(), column.ToString()), 0, false);
                        if (prop != null)
                            result[row, column] = (double)prop.ValueReal;
                    }
                return result;
            }
            return null;

        }

        /// <summary>
        /// Reads a tag into a TridiagonalMatrix using the same warn-and-trim rule for non-square
        /// tags. All n by n cells are read, not only the three central diagonals. A 4 by 4 tag
        /// therefore costs 16 lookups, and every value is handed to the TridiagonalMatrix indexer.
        /// </summary>
        [DrasaLin("TridiagonalMatrix ConvertTagToTridiagonalMatrix(string tagName)", "PHIFunctionLibrary_PHIMath_ConvertTagToTridiagonalMatrix", true)]
        public static TridiagonalMatrix ConvertTagToTridiagonalMatrix(string tagName)
        {
            int row_count = ViewerTagManager.GetTagSize(tagName, 0); //get row size
            int column_count = ViewerTagManager.GetTagSize(tagName, 1); //get columns size
            if (ViewerTagManager.GetTagSize(tagName, 2) != -1) //3D vectors not allowed
                return null;

            TridiagonalMatrix result;
            if ((row_count > 0) && (column_count > 0))
            {
                if (row_count != column_count) //because tridiagonal matrix must be square
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(StringTable.DotNumerics_DifferentSizes, tagName.StartsWith("@") ? tagName.Substring(1) : tagName));
                }
                
                
                row_count = column_count = Math.Min(row_count, column_count);
                // The column loop below is bounded by row_count rather than column_count. After
                // the trim on the previous line the two are equal, so the whole square is covered
                // either way.
                result = new TridiagonalMatrix(row_count);
                //get values
                for (int row = 0; row < row_count; row++)
                    for (int column = 0; column < row_count; column++)
                    {
                        ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1},{2}]", tagName, row.ToString(), column.ToString()), 0, false);
                        if (prop != null)
                            result[row, column] = (double)prop.ValueReal;
                    }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Reads a one-dimensional tag into a Vector of the same length, looking up "V[0]" to
        /// "V[n-1]" for a tag "V". Returns null when the tag has a second dimension or its length
        /// is not positive. Missing elements are skipped and keep the new Vector's initial value.
        /// </summary>
        [DrasaLin("Vector ConvertTagToVector(string tagName)", "PHIFunctionLibrary_PHIMath_ConvertTagToVector", true)]
        public static Vector ConvertTagToVector(string tagName)
        {
            Vector result;
            int count = ViewerTagManager.GetTagSize(tagName, 0); //get vector size
            // A size other than -1 for dimension 1 means the tag has a second dimension, which
            // this converter refuses.
            if(ViewerTagManager.GetTagSize(tagName,1) != -1) //2D vectors not allowed
                return null;

            if (count > 0)
            {
                result = new Vector(count);
                for(int i=0;i< count; i++)
                {
                    // One-dimensional elements use a single index, so element 3 of tag "V" is
                    // looked up as "V[3]".
                    ITagProperty prop=ViewerTagManager.GetTagProperty(string.Format("{0}[{1}]", tagName, i.ToString()), 0, false);
                    if (prop != null)
                        result[i] = (double)prop.ValueReal;
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Writes a matrix back into a two-dimensional tag, element by element. The loop bounds
        /// come from the matrix, and the tag's sizes are never queried; any cell whose property
        /// lookup returns null is skipped silently. The matrix must not be null. The converters
        /// above return null for unusable tags, so check their result before passing it here.
        /// </summary>
        [DrasaLin("void ConvertMatrixToTag(string tagName, BaseMatrix matrix)", "PHIFunctionLibrary_PHIMath_ConvertMatrixToTag", true)]
        public static void ConvertMatrixToTag(string tagName, BaseMatrix matrix)
        {     
            for (int row = 0; row < matrix.RowCount; row++)
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1},{2}]", tagName, row.ToString(), column.ToString()), 0, false);
                    // Cells are written one at a time, so if an exception interrupts the loop, the
                    // cells already visited keep their new values.
                    if (prop != null)
                        prop.ValueReal = matrix[row, column];
                }
        }

        /// <summary>
        /// Writes a vector into a one-dimensional tag. Unlike ConvertMatrixToTag, the loop length
        /// comes from the tag's size, so the vector must hold at least that many elements; extra
        /// elements in a longer vector are ignored. A two-dimensional tag or a non-positive size
        /// returns without writing anything or touching the vector.
        /// </summary>
        [DrasaLin("void ConvertVectorToTag(string tagName, Vector vector)", "PHIFunctionLibrary_PHIMath_ConvertVectorToTag", true)]
        public static void ConvertVectorToTag(string tagName, Vector vector)
        {
            int count = ViewerTagManager.GetTagSize(tagName, 0); //get vector size
            if (ViewerTagManager.GetTagSize(tagName, 1) != -1) //2D vectors not allowed
                return;

             if (count > 0)
            {
               for (int i = 0; i < count; i++)
                {
                    ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0}[{1}]", tagName, i.ToString()), 0, false);
                    // When an element's tag property is missing it is skipped, so that tag
                    // position keeps its previous value.
                    if (prop != null)
                        prop.ValueReal = vector[i];
                }
            }
        }

        #endregion
        #region Math mehtods

        /// <summary>
        /// Each member from here to GetE passes its arguments to the matching System.Math member
        /// unchanged. Overloads of one name differ in the second attribute argument by a numeric
        /// suffix, for example "_Abs" here and "_Abs1" for the double version.
        /// </summary>
        [DrasaLin("decimal Abs(decimal value)", "PHIFunctionLibrary_PHIMath_Abs")]
        public static decimal Abs(decimal value)
        {
            return Math.Abs(value);
        }

        [DrasaLin("double Abs(double value)", "PHIFunctionLibrary_PHIMath_Abs1")]
        public static double Abs(double value)
        {
            return Math.Abs(value);
        }

        [DrasaLin("float Abs(float value)", "PHIFunctionLibrary_PHIMath_Abs2")]
        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// Math.Abs throws an OverflowException for int.MinValue, because its magnitude has no int
        /// representation. The short, sbyte and long overloads behave the same way at their minimum
        /// values.
        /// </summary>
        [DrasaLin("int Abs(int value)", "PHIFunctionLibrary_PHIMath_Abs3")]
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        [DrasaLin("short Abs(short value)", "PHIFunctionLibrary_PHIMath_Abs4")]
        public static short Abs(short value)
        {
            return Math.Abs(value);
        }

        [DrasaLin("sbyte Abs(sbyte value)", "PHIFunctionLibrary_PHIMath_Abs5")]
        public static sbyte Abs(sbyte value)
        {
            return Math.Abs(value);
        }

        [DrasaLin("long Abs(long value)", "PHIFunctionLibrary_PHIMath_Abs6")]
        public static long Abs(long value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// An argument outside the range -1 to 1 gives NaN rather than an exception.
        /// </summary>
        [DrasaLin("double Acos(double d)", "PHIFunctionLibrary_PHIMath_Acos")]
        public static double Acos(double d)
        {
            return Math.Acos(d);
        }

        [DrasaLin("double Asin(double d)", "PHIFunctionLibrary_PHIMath_Asin")]
        public static double Asin(double d)
        {
            return Math.Asin(d);
        }

        [DrasaLin("double Atan(double d)", "PHIFunctionLibrary_PHIMath_Atan")]
        public static double Atan(double d)
        {
            return Math.Atan(d);
        }

        /// <summary>
        /// The signs of both arguments select the quadrant, so Atan2(1, -1) is 3π/4, which Atan(y /
        /// x) alone cannot tell apart from -π/4.
        /// </summary>
        [DrasaLin("double Atan2(double y, double x)", "PHIFunctionLibrary_PHIMath_Atan2")]
        public static double Atan2(double y, double x)
        {
            return Math.Atan2(y, x);
        }

        /// <summary>
        /// Returns the full 64-bit product, so BigMul(int.MaxValue, 2) gives 4294967294 instead of
        /// overflowing as an int multiplication would.
        /// </summary>
        [DrasaLin("long BigMul(int a,int b)", "PHIFunctionLibrary_PHIMath_BigMul")]
        public static long BigMul(int a, int b)
        {
            return Math.BigMul(a, b);
        }

        /// <summary>
        /// Rounds toward positive infinity, so Ceiling(-2.5m) is -2.
        /// </summary>
        [DrasaLin("decimal Ceiling(decimal d)", "PHIFunctionLibrary_PHIMath_Ceiling")]
        public static decimal Ceiling(decimal d)
        {
            return Math.Ceiling(d);
        }

        [DrasaLin("double Ceiling(double d)", "PHIFunctionLibrary_PHIMath_Ceiling1")]
        public static double Ceiling(double d)
        {
            return Math.Ceiling(d);
        }

        [DrasaLin("double Cos(double d)", "PHIFunctionLibrary_PHIMath_Cos")]
        public static double Cos(double d)
        {
            return Math.Cos(d);
        }

        [DrasaLin("double Cosh(double value", "PHIFunctionLibrary_PHIMath_Cosh")]
        public static double Cosh(double value)
        {
            return Math.Cosh(value);
        }

        /// <summary>
        /// Returns the quotient and puts the remainder in result. DivRem(7, 2, out r) returns 3
        /// with r = 1, and DivRem(-7, 2, out r) returns -3 with r = -1. A zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        [DrasaLin("int DivRem(int a, int b, out int result)", "PHIFunctionLibrary_PHIMath_DivRem")]
        public static int DivRem(int a, int b, out int result)
        {
            return Math.DivRem(a, b, out result);
        }

        [DrasaLin("long DivRem(long a, long b, out long result)", "PHIFunctionLibrary_PHIMath_DivRem1")]
        public static long DivRem(long a, long b, out long result)
        {
            return Math.DivRem(a, b, out result);
        }

        [DrasaLin("double Exp(double d)", "PHIFunctionLibrary_PHIMath_Exp")]
        public static double Exp(double d)
        {
            return Math.Exp(d);
        }

        [DrasaLin("decimal Floor(decimal d)", "PHIFunctionLibrary_PHIMath_Floor")]
        public static decimal Floor(decimal d)
        {
            return Math.Floor(d);
        }

        [DrasaLin("double Floor(double d)", "PHIFunctionLibrary_PHIMath_Floor1")]
        public static double Floor(double d)
        {
            return Math.Floor(d);
        }

        /// <summary>
        /// Unlike the % operator, the quotient is first rounded to the nearest integer.
        /// IEEERemainder(11, 3) is therefore 11 - 3*4 = -1, whereas 11 % 3 is 2.
        /// </summary>
        [DrasaLin("double IEEERemainder(double x, double y)", "PHIFunctionLibrary_PHIMath_IEEERemainder")]
        public static double IEEERemainder(double x, double y)
        {
            return Math.IEEERemainder(x, y);
        }

        /// <summary>
        /// Gives the logarithm of a in base newBase; Log(8, 2) is 3.
        /// </summary>
        [DrasaLin("double Log(double a, double newBase)", "PHIFunctionLibrary_PHIMath_Log")]
        public static double Log(double a, double newBase)
        {
            return Math.Log(a, newBase);
        }

        /// <summary>
        /// This is the natural logarithm. Zero gives negative infinity and a negative argument
        /// gives NaN.
        /// </summary>
        [DrasaLin("double Log(double d)", "PHIFunctionLibrary_PHIMath_Log1")]
        public static double Log(double d)
        {
            return Math.Log(d);
        }

        [DrasaLin("double Log10(double d)", "PHIFunctionLibrary_PHIMath_Log10")]
        public static double Log10(double d)
        {
            return Math.Log10(d);
        }

        [DrasaLin("short Max(short val1, short val2)", "PHIFunctionLibrary_PHIMath_Max")]
        public static short Max(short val1, short val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("ushort Max(ushort val1, ushort val2)", "PHIFunctionLibrary_PHIMath_Max1")]
        public static ushort Max(ushort val1, ushort val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("int Max(int val1, int val2)", "PHIFunctionLibrary_PHIMath_Max2")]
        public static int Max(int val1, int val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("long Max(long val1, long val2)", "PHIFunctionLibrary_PHIMath_Max3")]
        public static long Max(long val1, long val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("ulong Max(ulong val1, ulong val2)", "PHIFunctionLibrary_PHIMath_Max4")]
        public static ulong Max(ulong val1, ulong val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("float Max(float val1, float val2)", "PHIFunctionLibrary_PHIMath_Max5")]
        public static float Max(float val1, float val2)
        {
            return Math.Max(val1, val2);
        }

        /// <summary>
        /// If either argument is NaN, Math.Max returns NaN; the float overload and the Min
        /// overloads for double and float do the same.
        /// </summary>
        [DrasaLin("double Max(double val1, double val2)", "PHIFunctionLibrary_PHIMath_Max6")]
        public static double Max(double val1, double val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("decimal Max(decimal val1, decimal val2)", "PHIFunctionLibrary_PHIMath_Max7")]
        public static decimal Max(decimal val1, decimal val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("uint Max(uint val1, uint val2)", "PHIFunctionLibrary_PHIMath_Max8")]
        public static uint Max(uint val1, uint val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("sbyte Max(sbyte val1, sbyte val2)", "PHIFunctionLibrary_PHIMath_Max9")]
        public static sbyte Max(sbyte val1, sbyte val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("byte Max(byte val1, byte val2)", "PHIFunctionLibrary_PHIMath_Max10")]
        public static byte Max(byte val1, byte val2)
        {
            return Math.Max(val1, val2);
        }

        [DrasaLin("int Min(int val1, int val2)", "PHIFunctionLibrary_PHIMath_Min")]
        public static int Min(int val1, int val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("decimal Min(decimal val1, decimal val2)", "PHIFunctionLibrary_PHIMath_Min1")]
        public static decimal Min(decimal val1, decimal val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("double Min(double val1, double val2)", "PHIFunctionLibrary_PHIMath_Min2")]
        public static double Min(double val1, double val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("float Min(float val1, float val2)", "PHIFunctionLibrary_PHIMath_Min3")]
        public static float Min(float val1, float val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("ulong Min(ulong val1, ulong val2)", "PHIFunctionLibrary_PHIMath_Min4")]
        public static ulong Min(ulong val1, ulong val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("long Min(long val1, long val2)", "PHIFunctionLibrary_PHIMath_Min5")]
        public static long Min(long val1, long val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("uint Min(uint val1, uint val2)", "PHIFunctionLibrary_PHIMath_Min6")]
        public static uint Min(uint val1, uint val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("ushort Min(ushort val1, ushort val2)", "PHIFunctionLibrary_PHIMath_Min7")]
        public static ushort Min(ushort val1, ushort val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("short Min(short val1, short val2)", "PHIFunctionLibrary_PHIMath_Min8")]
        public static short Min(short val1, short val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("sbyte Min(sbyte val1, sbyte val2)", "PHIFunctionLibrary_PHIMath_Min9")]
        public static sbyte Min(sbyte val1, sbyte val2)
        {
            return Math.Min(val1, val2);
        }

        [DrasaLin("byte Min(byte val1, byte val2)", "PHIFunctionLibrary_PHIMath_Min10")]
        public static byte Min(byte val1, byte val2)
        {
            return Math.Min(val1, val2);
        }

        /// <summary>
        /// Pow(2, 10) is 1024. A negative base with a non-integer exponent gives NaN.
        /// </summary>
        [DrasaLin("double Pow(double x, double y)", "PHIFunctionLibrary_PHIMath_Pow")]
        public static double Pow(double x, double y)
        {
            return Math.Pow(x, y);
        }

        /// <summary>
        /// Midpoint values go to the even neighbour, the System.Math default, so Round(2.345m, 2)
        /// gives 2.34.
        /// </summary>
        [DrasaLin("decimal Round(decimal d, int decimals)", "PHIFunctionLibrary_PHIMath_Round")]
        public static decimal Round(decimal d, int decimals)
        {
            return Math.Round(d, decimals);
        }

        [DrasaLin("decimal Round(decimal d, bool mode)", "PHIFunctionLibrary_PHIMath_Round1")]
        public static decimal Round(decimal d, bool mode)
        {
            // The bool picks midpoint handling: true rounds halves to the even neighbour and false
            // rounds away from zero. With true, 2.5m gives 2; with false it gives 3. Every Round
            // overload here that takes a mode uses the same mapping.
            MidpointRounding modeValue = (mode) ? MidpointRounding.ToEven : MidpointRounding.AwayFromZero;
            return Math.Round(d, modeValue);
        }

        [DrasaLin("decimal Round(decimal d)", "PHIFunctionLibrary_PHIMath_Round2")]
        public static decimal Round(decimal d)
        {
            // Uses round-half-to-even, so 2.5m gives 2 and 3.5m gives 4.
            return Math.Round(d);
        }

        [DrasaLin("double Round(double value, int digits, bool mode)", "PHIFunctionLibrary_PHIMath_Round3")]
        public static double Round(double value, int digits, bool mode)
        {
            MidpointRounding modeValue = (mode) ? MidpointRounding.ToEven : MidpointRounding.AwayFromZero;
            // digits is the number of fractional digits kept. Round(1.25, 1, false) gives 1.3, and
            // Round(1.25, 1, true) gives 1.2.
            return Math.Round(value, digits, modeValue);
        }

        [DrasaLin("double Round(double value, bool mode)", "PHIFunctionLibrary_PHIMath_Round4")]
        public static double Round(double value, bool mode)
        {
            MidpointRounding modeValue = (mode) ? MidpointRounding.ToEven : MidpointRounding.AwayFromZero;
            return Math.Round(value, modeValue);
        }

        [DrasaLin("double Round(double value, int digits)", "PHIFunctionLibrary_PHIMath_Round5")]
        public static double Round(double value, int digits)
        {
            return Math.Round(value, digits);
        }

        /// <summary>
        /// Uses round-half-to-even, so Round(0.5) is 0 and Round(1.5) is 2.
        /// </summary>
        [DrasaLin("double Round(double a)", "PHIFunctionLibrary_PHIMath_Round6")]
        public static double Round(double a)
        {
            return Math.Round(a);
        }

        [DrasaLin("decimal Round(decimal d, int decimals, bool mode)", "PHIFunctionLibrary_PHIMath_Round7")]
        public static decimal Round(decimal d, int decimals, bool mode)
        {
            MidpointRounding modeValue = (mode) ? MidpointRounding.ToEven : MidpointRounding.AwayFromZero;
            return Math.Round(d, decimals, modeValue);
        }

        [DrasaLin("int Sign(sbyte value)", "PHIFunctionLibrary_PHIMath_Sign")]
        public static int Sign(sbyte value)
        {
            return Math.Sign(value);
        }

        [DrasaLin("int Sign(decimal value)", "PHIFunctionLibrary_PHIMath_Sign1")]
        public static int Sign(decimal value)
        {
            return Math.Sign(value);
        }

        /// <summary>
        /// Math.Sign throws ArithmeticException for NaN, and the float overload below does the
        /// same.
        /// </summary>
        [DrasaLin("int Sign(double value)", "PHIFunctionLibrary_PHIMath_Sign2")]
        public static int Sign(double value)
        {
            return Math.Sign(value);
        }

        [DrasaLin("int Sign(float value)", "PHIFunctionLibrary_PHIMath_Sign3")]
        public static int Sign(float value)
        {
            return Math.Sign(value);
        }

        [DrasaLin("int Sign(long value)", "PHIFunctionLibrary_PHIMath_Sign4")]
        public static int Sign(long value)
        {
            return Math.Sign(value);
        }

        [DrasaLin("int Sign(short value)", "PHIFunctionLibrary_PHIMath_Sign5")]
        public static int Sign(short value)
        {
            return Math.Sign(value);
        }

        [DrasaLin("int Sign(int value)", "PHIFunctionLibrary_PHIMath_Sign6")]
        public static int Sign(int value)
        {
            return Math.Sign(value);
        }

        [DrasaLin("double Sin(double a)", "PHIFunctionLibrary_PHIMath_Sin")]
        public static double Sin(double a)
        {
            return Math.Sin(a);
        }

        [DrasaLin("double Sinh(double value)", "PHIFunctionLibrary_PHIMath_Sinh")]
        public static double Sinh(double value)
        {
            return Math.Sinh(value);
        }

        /// <summary>
        /// A negative argument gives NaN rather than an exception.
        /// </summary>
        [DrasaLin("double Sqrt(double d)", "PHIFunctionLibrary_PHIMath_Sqrt")]
        public static double Sqrt(double d)
        {
            return Math.Sqrt(d);
        }

        [DrasaLin("double Tan(double a)", "PHIFunctionLibrary_PHIMath_Tan")]
        public static double Tan(double a)
        {
            return Math.Tan(a);
        }

        [DrasaLin("double Tanh(double value)", "PHIFunctionLibrary_PHIMath_Tanh")]
        public static double Tanh(double value)
        {
            return Math.Tanh(value);
        }

        /// <summary>
        /// Drops the fractional part toward zero, so Truncate(-2.7) is -2, whereas Floor(-2.7) is
        /// -3.
        /// </summary>
        [DrasaLin("double Truncate(double d)", "PHIFunctionLibrary_PHIMath_Truncate")]
        public static double Truncate(double d)
        {
            return Math.Truncate(d);
        }

        [DrasaLin("decimal Truncate(decimal d)", "PHIFunctionLibrary_PHIMath_Truncate1")]
        public static decimal Truncate(decimal d)
        {
            return Math.Truncate(d);
        }

        [DrasaLin("double GetPI()", "PHIFunctionLibrary_PHIMath_GetPI")]
        public static double GetPI()
        {
            return Math.PI;
        }

        [DrasaLin("double GetE()", "PHIFunctionLibrary_PHIMath_GetE")]
        public static double GetE()
        {
            return Math.E;
        }

        /// <summary>
        /// Gives the area of a square from its side; side 3 gives 9. The test is written as !(side
        /// &gt;= 0), so NaN, for which every comparison is false, also takes the error branch.
        /// Positive infinity is accepted and yields infinity.
        /// </summary>
        [DrasaLin("double SquareArea(double side)", "PHIFunctionLibrary_PHIMath_SquareArea")]
        public static double SquareArea(double side)
        {
            double retVal;
            if (!(side >= 0))
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_SquareArea_RuntimeLogger_Msg01);
                // -1 is the error result shared by every geometry function in this file. Every
                // accepted input yields a non-negative result or infinity, so a caller can test
                // for -1 to detect failure.
                retVal = -1;
            }
            else
                retVal = side * side;

            return retVal;
        }

        [DrasaLin("double SquareAreaDiagonal(double diagonal)", "PHIFunctionLibrary_PHIMath_SquareAreaDiagonal")]
        public static double SquareAreaDiagonal(double diagonal)
        {
            double retVal;
            // Computes the area from the diagonal d as d*d/2, because a square's side is its
            // diagonal divided by the square root of 2; diagonal 4 gives 8. The >= test fails for
            // negatives and NaN, which then go to the error branch.
            if (diagonal >= 0)
                retVal = diagonal * diagonal / 2;
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_SquareAreaDiagonal_RuntimeLogger_Msg01);
                retVal = -1;
            }
            return retVal;
        }

        [DrasaLin("double TriangleArea(double height, double baseValue)", "PHIFunctionLibrary_PHIMath_TriangleArea")]
        public static double TriangleArea(double height, double baseValue)
        {
            double retVal;

            // The parameter order is height first, then base. The area is half their product, so
            // base 6 with height 4 gives 12.
            if ((baseValue >= 0) && (height >= 0))
            {
                // Zero times positive infinity would give NaN, so that pairing is logged and
                // returns -1. Infinity paired with any positive value passes and yields infinity.
                if (((baseValue == 0) && (height == double.PositiveInfinity)) ||
                     ((baseValue == double.PositiveInfinity) && (height == 0)))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                        string.Format(StringTable.SVMath_TriangleArea_RuntimeLogger_Msg01, baseValue, height));
                    retVal = -1;
                }
                else
                    retVal = (baseValue * height) / 2;
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_TriangleArea_RuntimeLogger_Msg02);
                retVal = -1;
            }
            return retVal;
        }

        [DrasaLin("double RectangleArea(double baseValue, double height)", "PHIFunctionLibrary_PHIMath_RectangleArea")]
        public static double RectangleArea(double baseValue, double height)
        {
            double retVal;

            // Base comes first here, the reverse of TriangleArea; base 5 with height 2 gives 10.
            // Negative and NaN inputs are caught by this negated test before the
            // zero-times-infinity check below.
            if (!((baseValue >= 0) && (height >= 0)))
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_RectangleArea_RuntimeLogger_Msg02);
                retVal = -1;
            }
            else if (((baseValue == 0) && (height == double.PositiveInfinity)) ||
                     ((baseValue == double.PositiveInfinity) && (height == 0)))
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    string.Format(StringTable.SVMath_RectangleArea_RuntimeLogger_Msg01, baseValue, height));
                retVal = -1;
            }
            else
            {
                retVal = baseValue * height;
            }

            return retVal;
        }

        [DrasaLin("double CircleArea(double radius)", "PHIFunctionLibrary_PHIMath_CircleArea")]
        public static double CircleArea(double radius)
        {
            double retVal;

            // Gives π times the radius squared; radius 2 gives about 12.566. A negative or NaN
            // radius fails this test and logs an error.
            if (radius >= 0)
            {
                retVal = Math.PI * Math.Pow(radius, 2);
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_CircleArea_RuntimeLogger_Msg01);
                retVal = -1;
            }

            return retVal;
        }

        [DrasaLin("double TrapezoidArea(double height, double base1, double base2)", "PHIFunctionLibrary_PHIMath_TrapezoidArea")]
        public static double TrapezoidArea(double height, double base1, double base2)
        {
            double retVal;

            // Computes (base1 + base2) * height / 2, with height as the first parameter; height 2
            // with bases 3 and 5 gives 8.
            if ((base1 >= 0) && (base2 >= 0) && (height >= 0))
            {
                // Rejects the inputs whose product would be NaN: both bases zero with infinite
                // height, or an infinite base with zero height. A single zero base with infinite
                // height is allowed, because the sum stays positive and the result is infinity.
                if (((base1 == 0) && (base2 == 0) && (height == double.PositiveInfinity)) ||
                     (((base1 == double.PositiveInfinity) || (base2 == double.PositiveInfinity)) && (height == 0)))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                        string.Format(StringTable.SVMath_TrapezoidArea_RuntimeLogger_Msg01, base1, base2, height));
                    retVal = -1;
                }
                else
                    retVal = (base2 + base1) * height / 2;
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_TrapezoidArea_RuntimeLogger_Msg02);
                retVal = -1;
            }
            return retVal;
        }

        [DrasaLin("double CircleSectorArea(double innerRadius, double outerRadius)", "PHIFunctionLibrary_PHIMath_CircleSectorArea")]
        public static double CircleSectorArea(double innerRadius, double outerRadius)
        {
            double retVal;
            double innerCircle, outerCircle;

            // Computes the area of the ring between two concentric circles as the outer circle's
            // area minus the inner one's. Inner radius 1 and outer radius 2 give 4π - π = 3π,
            // about 9.42. Requiring the outer radius to be at least the inner one keeps the result
            // non-negative, and equal radii give 0.
            if ((innerRadius >= 0) && (outerRadius >= 0) && (outerRadius >= innerRadius))
            {
                // Two infinite areas would subtract to NaN, so that case is refused. An infinite
                // outer radius with a finite inner one passes and yields infinity.
                if ((innerRadius == double.PositiveInfinity) && (outerRadius == double.PositiveInfinity))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                        string.Format(StringTable.SVMath_CircleSectorArea_RuntimeLogger_Msg01, outerRadius, innerRadius));
                    retVal = -1;
                }
                else
                {
                    // Both radii were already checked to be non-negative and not NaN, so
                    // CircleArea cannot take its own error path here and never feeds -1 into the
                    // subtraction.
                    innerCircle = CircleArea(innerRadius);
                    outerCircle = CircleArea(outerRadius);
                    retVal = outerCircle - innerCircle;
                }
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_CircleSectorArea_RuntimeLogger_Msg02);
                retVal = -1;
            }

            return retVal;
        }

        [DrasaLin("double CylinderVolume(double height, double radius)", "PHIFunctionLibrary_PHIMath_CylinderVolume")]
        public static double CylinderVolume(double height, double radius)
        {
            double retVal;

            // Computes π r² h, with height as the first parameter; height 3 with radius 1 gives
            // 3π, about 9.42.
            if ((height >= 0) && (radius >= 0))
            {
                // This is the same zero-times-infinity guard as in the area functions. A zero
                // radius with infinite height, or an infinite radius with zero height, would
                // otherwise yield NaN.
                if (((radius == 0) && (height == double.PositiveInfinity)) ||
                     ((radius == double.PositiveInfinity) && (height == 0)))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                        string.Format(StringTable.SVMath_CylinderVolume_RuntimeLogger_Msg01, radius, height));
                    retVal = -1;
                }
                else
                    retVal = Math.PI * Math.Pow(radius, 2) * height;
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_CylinderVolume_RuntimeLogger_Msg02);
                retVal = -1;
            }
            return retVal;
        }

        [DrasaLin("double TubeCylinderVolume(double height, double outerRadius, double innerRadius)", "PHIFunctionLibrary_PHIMath_TubeCylinderVolume")]
        public static double TubeCylinderVolume(double height, double outerRadius, double innerRadius)
        {
            double retVal;
            double outer, inner;
            bool bothInfinite;

            // Computes the volume of a hollow cylinder as the full cylinder minus the bore. Height
            // 2, outer radius 2 and inner radius 1 give 8π - 2π = 6π, about 18.85. Here
            // outerRadius precedes innerRadius, the reverse of CircleSectorArea's parameter order.
            if ((innerRadius >= 0) && (outerRadius >= 0) && (height >= 0) && (outerRadius >= innerRadius))
            {
                // Each CylinderVolume call validates its inputs again and may log its own error
                // and return -1, for example height 0 with an infinite outer radius. That -1 is
                // caught below without a second log entry.
                outer = CylinderVolume(height, outerRadius);
                inner = CylinderVolume(height, innerRadius);
                // Subtracting two infinite parts would give NaN. That happens when height is
                // infinite and both radii are positive, or when both radii are infinite and height
                // is positive.
                bothInfinite = (outer == double.PositiveInfinity) && (inner == double.PositiveInfinity);

                if (bothInfinite)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                        string.Format(StringTable.SVMath_TubeCylinderVolume_RuntimeLogger_Msg01, outer, inner));
                    retVal = -1;
                }
                else if ((outer != -1) && (inner != -1))
                    retVal = outer - inner;
                else
                    retVal = -1;
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_TubeCylinderVolume_RuntimeLogger_Msg02);
                retVal = -1;
            }

            return retVal;
        }

        [DrasaLin("double SphereVolume(double radius)", "PHIFunctionLibrary_PHIMath_SphereVolume")]
        public static double SphereVolume(double radius)
        {
            double retVal;

            // Computes four thirds of π r³, multiplying by 4 before dividing by 3; radius 3 gives
            // 36π, about 113.1.
            if (radius >= 0)
            {
                retVal = (4 * Math.PI * Math.Pow(radius, 3)) / 3;
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_SphereVolume_RuntimeLogger_Msg01);
                retVal = -1;
            }
            return retVal;
        }
        [DrasaLin("double SphereArea(double radius)", "PHIFunctionLibrary_PHIMath_SphereArea")]
        public static double SphereArea(double radius)
        {
            double retVal;

            // Computes 4π r²; radius 1 gives 4π, about 12.566.
            if (radius >= 0)
            {
                retVal = 4 * Math.PI * Math.Pow(radius, 2);
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_SphereArea_RuntimeLogger_Msg01);
                retVal = -1;
            }
            return retVal;
        }
        [DrasaLin("double PyramidVolume(double height, double baseArea)", "PHIFunctionLibrary_PHIMath_PyramidVolume")]
        public static double PyramidVolume(double height, double baseArea)
        {
            double retVal;

            // Takes height first; the volume is one third of base area times height, so base area
            // 9 with height 4 gives 12. The same zero-times-infinity pairing as in the area
            // functions is refused below.
            if ((baseArea >= 0) && (height >= 0))
            {
                if (((baseArea == 0) && (height == double.PositiveInfinity)) ||
                     ((baseArea == double.PositiveInfinity) && (height == 0)))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                        string.Format(StringTable.SVMath_PyramidVolume_RuntimeLogger_Msg01, baseArea, height));
                    retVal = -1;
                }
                else
                    retVal = (baseArea * height) / 3;
            }
            else
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Function,
                    StringTable.SVMath_PyramidVolume_RuntimeLogger_Msg02);
                retVal = -1;
            }
            return retVal;
        }

      
        #endregion

    }
}
