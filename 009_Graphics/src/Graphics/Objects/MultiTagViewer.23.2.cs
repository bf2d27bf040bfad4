/*
 * Decides whether a tag-tree node matches the viewer's configured column paths relative to
 * Config.DataSource, and copies any bracketed indices in the node's name into a caller-supplied
 * array. A TagManager root is accepted only if every column path resolves to a tag that is not a
 * dummy. For other nodes, the node's ancestors are joined into a dotted path, any data source
 * prefix is trimmed, and the result is compared segment by segment with each column path minus its
 * last member. When isDirty is set, the first segment of Config.DataSource is put in front of the
 * rebuilt path.
 */
using System;
using System.Collections.ObjectModel;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// ind is written only when the node's name has brackets, and then all three slots are set,
        /// so it needs at least three elements; otherwise it keeps whatever the caller passed in.
        /// </summary>
        private bool TryResolveColumnIndices(ITypeString path, int[] ind)
        {
            // Drops the first character of the formatted name and adds a trailing dot, so segments
            // can be joined into a dotted prefix.
            string FormatSegment(ITypeString node)
            {
                return (TagManager.FormatName(((AbstractTypeString)node).AtomicName).Substring(1) + ".").ToUpper();
            }

            bool flag = false;
            if (path is TagManager)
            {
                flag = true;
                TagManager tagManager = (TagManager)path;
                // With no columns configured the loop never runs and the root is accepted.
                foreach (MultiTagViewerItem item in (Collection<MultiTagViewerItem>)Config.ColumnsFields)
                {
                    ITag tag = tagManager.GetTagByFullName(item.Path) as ITag;
                    if (tag == null || TagManager.IsDummyTag(tag))
                        return false;
                }
                return flag;
            }
            foreach (MultiTagViewerItem item in (Collection<MultiTagViewerItem>)Config.ColumnsFields)
            {
                string atomicName = (path.AtomicName == null ? "" : path.AtomicName).ToUpper();
                string indexText = "";
                if (atomicName.Contains("["))
                {
                    // For example, "Temp[2,5]" gives atomicName "TEMP" and ind = {2, 5, -1}.
                    atomicName = path.AtomicName.Split(new char[] { '[', ']' })[0].ToUpper();
                    indexText = path.AtomicName.Split(new char[] { '[', ']' })[1];
                    if (indexText.Contains(","))
                        ind[0] = Convert.ToInt32(indexText.Split(',')[0]);
                    else
                        ind[0] = Convert.ToInt32(indexText);
                    ind[1] = indexText.Split(',').Length > 1 ? Convert.ToInt32(indexText.Split(',')[1]) : -1;
                    ind[2] = indexText.Split(',').Length > 2 ? Convert.ToInt32(indexText.Split(',')[2]) : -1;
                }

                string pathUc = item.Path.ToUpper();
                int lastDot = pathUc.LastIndexOf('.');
                // A column path with no dot, or only a leading dot, is matched through the tag's
                // value string instead, and the answer is returned at the first such item.
                if (lastDot <= 0)
                {
                    if (!(path is ITag))
                        return flag;
                    if (lastDot == -1 && isDirty)
                    {
                        flag = true;
                        return flag;
                    }
                    string tagSource = "";
                    string valueString = ((ITag)path).Name.ValueString;
                    // Takes the segment after the first '/' and drops any trailing index, so it
                    // can be compared with the data source name.
                    if (!string.IsNullOrEmpty(valueString) && valueString.Contains('/'))
                    {
                        tagSource = valueString.Split('/')[1].ToUpper();
                        if (tagSource.EndsWith("]"))
                            tagSource = tagSource.Substring(0, tagSource.LastIndexOf('[')).ToUpper();
                    }
                    if (isDirty)
                        tagSource = (Config.DataSource.Split('.')[0] + "." + tagSource).ToUpper();
                    string sourceUc = Config.DataSource.ToUpper();
                    // The '@' prefix and any trailing index are removed from the data source so
                    // both sides have the same plain form.
                    if (sourceUc.StartsWith("@"))
                        sourceUc = sourceUc.Substring(1);
                    if (sourceUc.EndsWith("]"))
                        sourceUc = sourceUc.Substring(0, sourceUc.LastIndexOf('[')).ToUpper();
                    if (tagSource.Equals(sourceUc))
                        flag = true;
                    return flag;
                }

                pathUc = pathUc.Substring(0, lastDot).ToUpper();
                string expected = "";
                ITypeString t = path.GetParent();
                if (t != null && !string.IsNullOrEmpty(((AbstractTypeString)t).StringType))
                {
                    expected = FormatSegment(t);
                    // Walks up while the parent still has a type string, adding each segment in
                    // front so the path reads from the root down.
                    while (t.GetParent() != null && !string.IsNullOrEmpty(t.GetParent().StringType))
                    {
                        t = t.GetParent();
                        expected = (FormatSegment(t) + expected).ToUpper();
                    }
                }
                if (isDirty)
                    expected = (Config.DataSource.Split('.')[0] + (!string.IsNullOrEmpty(expected) ? "." + expected : "")).ToUpper();

                string dataUc = Config.DataSource.ToUpper();
                if (dataUc.StartsWith('@'))
                    dataUc = dataUc.Substring(1);
                // For example, with DataSource "@PLANT" and expected "PLANT.UNIT.", removing
                // "PLANT" leaves ".UNIT.", and stripping the leading dots gives "UNIT.".
                if (expected.StartsWith(dataUc))
                {
                    expected = expected.Remove(expected.IndexOf(dataUc), dataUc.Length).ToUpper();
                    if (expected.StartsWith("["))
                    {
                        string[] parts = expected.Split(new char[] { '[', ']' });
                        expected = parts[parts.Length - 1].ToUpper();
                    }
                    while (expected.StartsWith("."))
                        expected = expected.Substring(1);
                }
                expected = expected + path.AtomicName.ToUpper();

                // pathUc has lost the column's last member, so it must end with the node's name
                // and have as many segments as expected; items that fail are skipped.
                if (!pathUc.EndsWith(atomicName) || pathUc.Split('.').Length != expected.Split('.').Length)
                    continue;
                flag = true;
                string[] pathParts = pathUc.Split('.');
                string[] expectedParts = expected.Split('.');
                // Bracketed indices are ignored on both sides, and the first item that passes the
                // filter decides the result.
                for (int i = 0; i < expectedParts.Length; i++)
                {
                    string pathPart = pathParts[i];
                    if (pathPart.Contains("["))
                        pathPart = pathPart.Split('[')[0];
                    string expectedPart = expectedParts[i];
                    if (expectedPart.Contains("["))
                        expectedPart = expectedPart.Split('[')[0];
                    if (!pathPart.Equals(expectedPart))
                    {
                        flag = false;
                        return flag;
                    }
                }
                return flag;
            }
            // Reached only when no item passed the filter, and flag is still false here.
            return flag;
        }
    }
}
