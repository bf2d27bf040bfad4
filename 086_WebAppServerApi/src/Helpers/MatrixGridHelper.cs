/*
 * Works out a grid layout for a tag data source: it resolves the first valid tag entry for the
 * name and maps a scalar or a one-, two- or three-dimensional vector to a MatrixGridConfig of
 * dimension count and sizes.
 */
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace WebAppServerApi.Helpers;

public class MatrixGridHelper
{
    public static MatrixGridConfig GenerateMatrixGrid(string dataSource)
    {
        MatrixGridConfig result = null;

        try
        {
            ITypeString matrixType = null;

            string tagName;
            // Both "@Speed" and "Speed" become "Speed", so the enumerator gets exactly one leading
            // "@".
            if (dataSource.StartsWith("@"))
                tagName = dataSource.Remove(0, 1);
            else
                tagName = dataSource;

            var loopItems = new GeneralTagEnumerator("@" + tagName, null);

            while (loopItems.MoveNext())
            {
                var error = loopItems.Current.ErrorCode;
                // Entries with errors are skipped, and the break below keeps only the first valid
                // one.
                if (error.Key != EnumTagStringErrors.NoError) continue;

                object tagObject = TagManager.TagsMap[loopItems.Current.MainTag.ToUpper()];
                matrixType = loopItems.FindTag(loopItems.Current);
                break;
            }

            if (matrixType is ITag iTag)
            {
                // A scalar tag becomes a 1 by 1 grid with zero dimensions.
                result = new MatrixGridConfig(0, 1, 1, -1);
                return result;
            }

            // Vector types not matched below leave result null.
            if (matrixType is AbstractVector vector)
                switch (vector)
                {
                    case Vector1Dim vector1Dim:
                        result = new MatrixGridConfig(1, vector1Dim.Size1.ValueInt, 1, -1);
                        break;
                    case Vector2Dim vector2Dim:
                        result = new MatrixGridConfig(2, vector2Dim.Size1.ValueInt, vector2Dim.Size2.ValueInt, -1);
                        break;
                    case Vector3Dim vector3Dim:
                        result = new MatrixGridConfig(3, vector3Dim.Size1.ValueInt, vector3Dim.Size2.ValueInt,
                            vector3Dim.Size3.ValueInt);
                        break;
                }
        }
        catch
        {
        }

        // Null when no valid entry is found, the type is not handled, or anything throws.
        return result;
    }
}
