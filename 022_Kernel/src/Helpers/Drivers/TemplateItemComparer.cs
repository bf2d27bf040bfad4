/*
 * Orders TagsGridDriverItem objects for non-generic sorts: items with blank tags go after the
 * rest, and the others compare by tag or by one '¨'-separated element of their TemplateItem,
 * reversed when descending.
 */
namespace Kernel.Helpers.Drivers
{
    using System.Collections;

    public class TemplateItemComparer : IComparer
    {
        private readonly int columnIndex;
        private readonly bool ascending;

        public TemplateItemComparer(int columnIndex, bool ascending)
        {
            this.columnIndex = columnIndex;
            this.ascending = ascending;
        }

        /// <summary>
        /// A null or non-item argument on either side compares as equal.
        /// </summary>
        public int Compare(object? x, object? y)
        {
            TagsGridDriverItem tagX = x as TagsGridDriverItem;
            if(tagX == null)
                return 0;
            TagsGridDriverItem tagY = y as TagsGridDriverItem;
            if(tagY == null)
                return 0;
            bool xEmptyTag = string.IsNullOrWhiteSpace(tagX.Tag);
            bool yEmptyTag = string.IsNullOrWhiteSpace(tagY.Tag);
            // Blank tags are placed before the direction flip, so they stay last even in
            // descending order.
            if(xEmptyTag && !yEmptyTag)
                return 1;
            if(!xEmptyTag && yEmptyTag)
                return -1;
            int result;
            // A negative column index sorts by the tag itself.
            if(columnIndex < 0)
                result = string.Compare(tagX.Tag, tagY.Tag);
            else
            {
                string sX = StringLine.GetElement(tagX.TemplateItem, columnIndex, '¨');
                string sY = StringLine.GetElement(tagY.TemplateItem, columnIndex, '¨');
                result = string.Compare(sX, sY);
            }
            return ascending ? result : -result;
        }
    }
}
