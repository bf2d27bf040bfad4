/*
 * Decides whether a tag belongs to this viewer's configured columns, and as a side effect writes
 * up to three array indexes taken from the tag's atomic name. A tag manager matches only when
 * every column path resolves to a real tag. Any other tag is rebuilt into a dotted path from its
 * parent chain, made relative to the data source, and compared segment by segment with a column
 * path. Columns without a dot instead compare the tag's name with the data source. The first
 * column that reaches a comparison decides the result.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects;

public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
{
    /// <summary>
    /// indexes needs at least three slots whenever the atomic name has brackets; missing dimensions
    /// become -1, and without brackets the array is not touched.
    /// </summary>
    private bool MatchTag(ITypeString tag, int[] indexes)
    {
        if (tag is TagManager manager)
        {
            foreach (MultiTagViewerItem column in Config.ColumnsFields)
            {
                var columnTag = manager.GetTagByFullName(column.Path) as ITag;
                // One missing or dummy column tag rejects the whole manager.
                if (columnTag == null || TagManager.IsDummyTag(columnTag))
                {
                    return false;
                }
            }

            return true;
        }

        // Drops the first character of the formatted name and appends a dot, so each ancestor adds
        // one uppercase segment.
        string ParentPrefix(ITypeString node) =>
            (TagManager.FormatName(((AbstractTypeString)node).AtomicName).Substring(1) + ".").ToUpper();

        foreach (MultiTagViewerItem column in Config.ColumnsFields)
        {
            string atomicName = (tag.AtomicName == null ? "" : tag.AtomicName).ToUpper();
            string indexText = "";
            if (atomicName.Contains("["))
            {
                // For "VALUE[3,4]", atomicName becomes "VALUE" and the indexes become 3, 4 and -1.
                atomicName = tag.AtomicName.Split('[', ']')[0].ToUpper();
                indexText = tag.AtomicName.Split('[', ']')[1];
                string[] indexParts = indexText.Split(',');
                indexes[0] = Convert.ToInt32(indexParts[0]);
                indexes[1] = indexParts.Length > 1 ? Convert.ToInt32(indexParts[1]) : -1;
                indexes[2] = indexParts.Length > 2 ? Convert.ToInt32(indexParts[2]) : -1;
            }

            string columnPath = column.Path.ToUpper();
            int lastDot = columnPath.LastIndexOf('.');
            if (lastDot > 0)
            {
                // The column's last segment is cut off, leaving the part that is compared with the
                // tag's path.
                columnPath = columnPath.Substring(0, lastDot).ToUpper();
                string path = "";

                ITypeString parent = tag.GetParent();
                if (parent != null && !string.IsNullOrEmpty(((AbstractTypeString)parent).StringType))
                {
                    path = ParentPrefix(parent);
                    // Walks up while ancestors carry a type string, prepending each one so the
                    // root-most segment ends up first.
                    while (parent.GetParent() != null && !string.IsNullOrEmpty(parent.GetParent().StringType))
                    {
                        parent = parent.GetParent();
                        path = (ParentPrefix(parent) + path).ToUpper();
                    }
                }

                if (isLegacyMode)
                {
                    path = (Config.DataSource.Split('.')[0] + (string.IsNullOrEmpty(path) ? "" : "." + path)).ToUpper();
                }

                string dataSource = Config.DataSource.ToUpper();
                if (dataSource.StartsWith('@'))
                {
                    dataSource = dataSource.Substring(1);
                }

                // With data source "@PLANT" and path "PLANT.LINE1.", removal gives ".LINE1.", and
                // stripping the leading dots gives "LINE1.".
                if (path.StartsWith(dataSource))
                {
                    path = path.Remove(path.IndexOf(dataSource), dataSource.Length).ToUpper();
                    if (path.StartsWith("["))
                    {
                        // For "[2].X.", the split yields "", "2" and ".X.", so the text after the
                        // index is kept.
                        path = path.Split('[', ']')[path.Split('[', ']').Length - 1].ToUpper();
                    }

                    while (path.StartsWith("."))
                    {
                        path = path.Substring(1);
                    }
                }

                path = path + tag.AtomicName.ToUpper();

                // Mismatches in the last name or the segment count try the next column, but a
                // segment mismatch below returns false at once.
                if (!columnPath.EndsWith(atomicName))
                {
                    continue;
                }

                if (columnPath.Split('.').Length != path.Split('.').Length)
                {
                    continue;
                }

                string[] columnParts = columnPath.Split('.');
                string[] tagParts = path.Split('.');
                // Bracketed indexes are ignored on both sides, so "A[1]" matches "A".
                for (int i = 0; i < tagParts.Length; i++)
                {
                    string columnPart = columnParts[i];
                    string tagPart = tagParts[i];
                    if (columnPart.Contains("["))
                    {
                        columnPart = columnPart.Split('[')[0];
                    }

                    if (tagPart.Contains("["))
                    {
                        tagPart = tagPart.Split('[')[0];
                    }

                    if (!columnPart.Equals(tagPart))
                    {
                        return false;
                    }
                }

                return true;
            }

            if (!(tag is ITag namedTag))
            {
                return false;
            }

            // In legacy mode, a dotless column accepts any named tag.
            if (lastDot == -1 && isLegacyMode)
            {
                return true;
            }

            string tagName = "";
            if (!string.IsNullOrEmpty(namedTag.Name.ValueString) && namedTag.Name.ValueString.Contains('/'))
            {
                // Takes the text after the first '/', without its trailing index.
                tagName = namedTag.Name.ValueString.Split('/')[1].ToUpper();
                if (tagName.EndsWith("]"))
                {
                    tagName = tagName.Substring(0, tagName.LastIndexOf('[')).ToUpper();
                }
            }

            if (isLegacyMode)
            {
                tagName = (Config.DataSource.Split('.')[0] + "." + tagName).ToUpper();
            }

            string source = Config.DataSource.ToUpper();
            if (source.StartsWith("@"))
            {
                source = source.Substring(1);
            }

            if (source.EndsWith("]"))
            {
                source = source.Substring(0, source.LastIndexOf('[')).ToUpper();
            }

            // With data source "@TANK[2]", source becomes "TANK", so a tag named "x/tank[5]"
            // matches outside legacy mode.
            return tagName.Equals(source);
        }

        return false;
    }
}
