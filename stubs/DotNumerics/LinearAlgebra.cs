// Stand-in for DotNumerics.LinearAlgebra (not served by NuGet): the matrices and the vector SVMath
// (057) creates, indexes and reads the sizes of. Elements are kept dense; a structured matrix keeps
// only the elements of its structure (band, symmetry) and ignores writes outside it.
using System;

namespace DotNumerics.LinearAlgebra
{
    public abstract class BaseMatrix
    {
        protected readonly double[,] Data;

        protected BaseMatrix(int rows, int columns)
        {
            if (rows < 1 || columns < 1)
                throw new ArgumentException("The matrix needs at least one row and one column.");
            Data = new double[rows, columns];
        }

        public int RowCount => Data.GetLength(0);

        public int ColumnCount => Data.GetLength(1);

        /// <summary>Whether the element belongs to the matrix's structure.</summary>
        protected virtual bool Holds(int row, int column) => true;

        public virtual double this[int row, int column]
        {
            get => Holds(row, column) ? Data[row, column] : 0.0;
            set
            {
                if (Holds(row, column))
                    Data[row, column] = value;
            }
        }
    }

    public class Matrix : BaseMatrix
    {
        public Matrix(int rows, int columns) : base(rows, columns) { }
    }

    public class BandMatrix : BaseMatrix
    {
        public BandMatrix(int rows, int columns, int lowerBandWidth, int upperBandWidth) : base(rows, columns)
        {
            LowerBandWidth = lowerBandWidth;
            UpperBandWidth = upperBandWidth;
        }

        public int LowerBandWidth { get; }

        public int UpperBandWidth { get; }

        protected override bool Holds(int row, int column) => row - column <= LowerBandWidth && column - row <= UpperBandWidth;
    }

    public class SymmetricMatrix : BaseMatrix
    {
        public SymmetricMatrix(int size) : base(size, size) { }

        public override double this[int row, int column]
        {
            get => base[row, column];
            set
            {
                base[row, column] = value;
                base[column, row] = value;
            }
        }
    }

    public class SymmetricBandMatrix : SymmetricMatrix
    {
        public SymmetricBandMatrix(int size, int bandWidth) : base(size)
        {
            BandWidth = bandWidth;
        }

        public int BandWidth { get; }

        protected override bool Holds(int row, int column) => Math.Abs(row - column) <= BandWidth;
    }

    public class TridiagonalMatrix : BandMatrix
    {
        public TridiagonalMatrix(int size) : base(size, size, 1, 1) { }
    }

    public class Vector
    {
        private readonly double[] data;

        public Vector(int length)
        {
            data = new double[length];
        }

        public int Length => data.Length;

        public double this[int index]
        {
            get => data[index];
            set => data[index] = value;
        }
    }
}
