using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WPFHelpers;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems,
        ICloneable,
        IEventHandler,
        INumberOfDecimals
    {
        /// <summary>
        /// Resolves an indexed tag such as "Motor[2].Speed" by reading the "#Motor._Name" screen
        /// tag and putting "[2]" back into the result before its first dot. Any exception gives an
        /// empty string.
        /// </summary>
        private string getFullTagCodeFromTagName(string tagCode)
        {
            string tagReturn = "";
            string index = "";
            int tagIndex = -1;
            string tag = null;
            GDocument document = null;
            string dataSource;
            object value;
            int leftPos, rightPos, startPos, endPos;

            try
            {
                // Only a bracket ahead of the first dot is taken as an index, so "A.B[1]" keeps
                // its brackets.
                if (tagCode.Contains("[") && (!tagCode.Contains(".") || tagCode.IndexOf("[") < tagCode.IndexOf(".")))
                {
                    startPos = tagCode.IndexOf("[");
                    endPos = tagCode.IndexOf("]");
                    index = tagCode.Substring(startPos + 1, endPos - startPos - 1);
                    // A non-numeric index leaves tagIndex at zero, so the text is still put back
                    // into the result below.
                    int.TryParse(index, out tagIndex);
                    // Example: "Pump[3].Flow" becomes "Pump.Flow" with index "3".
                    tagCode = tagCode.Substring(0, startPos) + tagCode.Substring(endPos + 1, tagCode.Length - endPos - 1);
                }

                if (tagCode.EndsWith("._Name"))
                    tag = tagCode;
                else
                    tag = tagCode + "._Name";

                // Screen tags are looked up with a leading '#'. This throws on an empty code,
                // which the catch turns into an empty result.
                if (tag[0] != '#')
                {
                    tag = "#" + tag;
                }

                document = ParentDocument;
                dataSource = getScreenTagValue(config.DataSource);
                // The data source drops its index the same way, so that it matches the unindexed
                // key in ScreenTags.
                if (dataSource.Contains("[") && (!dataSource.Contains(".") || dataSource.IndexOf("[") < dataSource.IndexOf(".")))
                {
                    leftPos = dataSource.IndexOf("[");
                    rightPos = dataSource.IndexOf("]");
                    dataSource = dataSource.Substring(0, leftPos) + dataSource.Substring(rightPos + 1, dataSource.Length - rightPos - 1);
                }

                if (document != null && document.ScreenTags.Dic.ContainsKey(dataSource))
                {
                    _ = document.ScreenTags.Dic[dataSource];
                    isDirty = true;
                }

                // Registration happens on every call, only while subscribed and compiled.
                if (IsSubscribed && CompiledObject != null)
                {
                    CompiledObject.RegisterOnScreenTagChanged(RefreshRowForTag);
                    CompiledObject.RegisterOnScreenTagChanging(UnhookRowsForTag);
                    value = CompiledObject.getScreenTagValue(tag);
                    tagReturn = value == null ? string.Empty : value.ToString();

                    // A "?????" result is returned unchanged, without an index.
                    if (tagIndex >= 0 && tagReturn != "?????")
                    {
                        if (tagReturn.Contains("."))
                            tagReturn = tagReturn.Insert(tagReturn.IndexOf("."), "[" + index + "]");
                        else
                            tagReturn = tagReturn + "[" + index + "]";
                    }
                }
            }
            catch { }

            return tagReturn;
        }

        /// <summary>
        /// Strips a leading '#' and everything from the first dot. "#Tank.Level" gives "Tank". The
        /// cast throws if code is not a string.
        /// </summary>
        private static string getScreenTagValue(object code)
        {
            if (((string)code).StartsWith('#'.ToString()))
            {
                code = ((string)code).Remove(0, 1);
            }

            if (((string)code).Contains('.'))
            {
                code = ((string)code).Substring(0, ((string)code).IndexOf('.'));

				return code.ToString();
			}

            
            else return (string)code;
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            if (Config != null) Config.GetLogics(units);
        }

#if false // repeat of MultiTagViewer.44.cs
        /// <summary>
        /// Swaps the picture in every cell of the given row whose column key matches. Errors are
        /// logged and nothing changes.
        /// </summary>
        public void ChangeImageSource(int line, string key, string newSource)
        {
            // Accepts only 0 to Items.Count - 1. An empty grid rejects every line.
            if (line < 0 || line > dataGrid.Items.Count - 1)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.ModuleGraphics, StringTable.MTVItemInvalidIndex);
                return;
            }
            string str1 = "";
            str1 = Paths.ImagesPath;
            string str2 = "";
            string str3 = "";
            // Relative paths resolve under ImagesPath. Rooted paths are accepted only if they
            // contain ImagesPath somewhere.
            if (!Path.IsPathRooted(newSource))
                str2 = str1 + newSource;
            else if (newSource.Contains(str1))
                str2 = newSource;
            else
            {
                str3 = string.Format(StringTable.GBitmap_Error_ImageLibraryNotFound, newSource);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.ModuleGraphics, str3);
                return;
            }
            // The extension check ignores case, because it compares upper case. A file with no
            // extension fails it.
            if (!new List<string>()
                    {
                        ".BMP",
                        ".GIF",
                        ".ICO",
                        ".JPG",
                        ".JPEG",
                        ".JPE",
                        ".JFIF",
                        ".PNG",
                        ".TIF",
                        ".TIFF"
                    }.Contains(Path.GetExtension(str2).ToUpper()))
            {
                string str4 = string.Format(StringTable.GBitmap_Error_InvalidExtension, str2);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.ModuleGraphics, str4);
            }
            else if (!File.Exists(str2))
            {
                str3 = string.Format(StringTable.GBitmap_Error_ImageNotExist, str2);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.ModuleGraphics, str3);
            }
            else
            {
                MultiTagViewerRow multiTagViewerRow = dataGrid.Items[line] as MultiTagViewerRow;
                DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(multiTagViewerRow);
                // Rows that have no container yet, such as virtualized ones, are skipped without
                // logging.
                if (dataGridRow == null)
                    return;
                DataGridCellsPresenter gridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                if (gridCellsPresenter == null)
                {
                    // One forced layout pass is made to build the cell presenter. If it is still
                    // null, the lookup below throws.
                    dataGrid.UpdateLayout();
                    gridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                }
                foreach (MultiTagViewerItem multiTagViewerItem in Config.ColumnsFields.Where(mtvItem => mtvItem.Key == key).ToList())
                {
                    // The column index is the item's position in ColumnsFields, so ColumnsFields
                    // must stay in the same order as the grid columns.
                    DataGridCell gridCell = MockHelper.Mock.ContainerFromIndex(gridCellsPresenter.ItemContainerGenerator, Config.ColumnsFields.IndexOf(multiTagViewerItem), true) as DataGridCell;
                    if (gridCell != null)
                    {
                        System.Windows.Controls.Image visualChild = WPFHelper.FindVisualChild<System.Windows.Controls.Image>(gridCell);
                        if (visualChild != null)
                        {
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = new Uri(str2);
                            bitmapImage.EndInit();
                            visualChild.Source = bitmapImage;
                            // Only rows where an Image was actually found are flagged as changed
                            // by script.
                            multiTagViewerRow.HasItemChangedByScript = true;
                        }
                    }
                }
            }
        }
#endif

        /// <summary>
        /// Returns the first item with a matching key, or null if no item matches.
        /// </summary>
        private MultiTagViewerItem GetMTVItem(string key)
        {
            IEnumerable<MultiTagViewerItem> q = Config.ColumnsFields.Cast<MultiTagViewerItem>().Where<MultiTagViewerItem>((mtvItem => mtvItem.Path == key));
            if (q.Count<MultiTagViewerItem>() > 0)
                return q.ElementAt<MultiTagViewerItem>(0);
            return null;
        }
    }
}
