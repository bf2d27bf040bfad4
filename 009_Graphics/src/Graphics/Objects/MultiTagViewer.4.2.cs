/*
 * Resolves the configured DataSource to a tag object and passes it to CollectTags to fill the
 * viewer. It first asks the screen-tag enumerator with an "@"-prefixed name, then falls back to
 * ResolveTagReference. An exception in either lookup abandons the refresh. When nothing resolves,
 * a screen dummy tag named after the source is collected instead, but only if the data grid exists
 * and has columns.
 */
using ConfigSuite.AttributeHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Controls;
using Kernel;
using Kernel.Tag;
using System.Xml.Serialization;
using WPFHelpers.Controls.ColorPicker;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        private void RefreshTagBindings()
        {

            string sourceTag = config.DataSource;
            object tag = null;
            ITypeString ts = null;
            bool hasLocal = false;

            if (!String.IsNullOrEmpty(sourceTag))
            {
                string tagConverted;
                try
                {
                    // The enumerator is given the "@" form, so "Pump1" becomes "@Pump1" while
                    // "@Pump1" is kept as is.
                    if (sourceTag.StartsWith("@") == false)
                    {
                        tagConverted = "@" + sourceTag;
                    }
                    else
                    {
                        tagConverted = sourceTag;
                    }

                    GeneralTagEnumerator en = new GeneralTagEnumerator(tagConverted, this.ParentDocument.ScreenTags.Dic);
                    // Only the first match is used, and only when it reports no error; its main
                    // tag name is upper-cased for the TagsMap lookup.
                    if (en.MoveNext())
                    {
                        if (en.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        {
                            tag = TagManager.TagsMap[en.Current.MainTag.ToUpper()];
                            ts = en.FindTag(en.Current);
                        }
                    }
                    en.Dispose();

                }
                catch (System.Exception)
                { return; }

                // This fallback runs when the enumerator found nothing or reported an error.
                // ResolveTagReference fills tag by reference from the trimmed name, and isEnabled
                // is set only when that yields a tag.
                if (tag == null || ts == null)
                {
                    try
                    {
                        ResolveTagReference(sourceTag.Trim(), ref tag);

                        if (tag != null)
                        {
                            ts = tag as ITypeString;
                            isEnabled = true;
                        }
                    }
                    catch (Exception)
                    { return; }
                }
            }

            currentIndex = 0;

            if (tag != null && ts != null)
            {
                // The type checks run in this order, and the first match collects and returns.
                if (ts is ITag)
                {
                    CollectTags(ts, ref hasLocal);
                    return;
                }

                if (ts is AbstractVector)
                {
                    // A DynamicVector contributes its sample rather than itself, and
                    // isDynamicVector records that this kind was found.
                    isDynamicVector = ts is DynamicVector;
                    if (ts is DynamicVector)
                    {
                        CollectTags(((DynamicVector)ts).getSample(), ref hasLocal);
                    }
                    else
                    {
                        CollectTags(ts, ref hasLocal);
                    }
                    return;
                }

                if (ts is TagManager)
                {
                    CollectTags(ts, ref hasLocal);
                }
                // Any other resolved type returns without collecting anything.
                return;
            }

            if (dataGrid is null)
            {
                return;
            }

            if (dataGrid.Columns.Count <= 0)
            {
                return;
            }

            // The shared screen dummy is renamed after the source, so CollectTags still receives a
            // tag even when nothing resolved.
            ITag o = TagManager.ScreenTagDummy;
            // With an empty DataSource, sourceTag may be null here and is treated as empty.
            o.SetName(null, (sourceTag ?? String.Empty).Trim());
            CollectTags(o, ref hasLocal);
        }
    }
}
