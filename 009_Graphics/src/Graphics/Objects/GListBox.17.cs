/*
 * Forwards property notifications for a list box graphic and resolves screen tags. Changed
 * notifications are queued on the object's dispatcher at runtime and run directly otherwise.
 * Changing notifications are matched against the object's member sources, and each match is passed
 * to SetChanging under a fixed name. Anything unmatched goes to the base class. GetScreenTag
 * normalizes a tag name and can hook screen-tag events on CompiledObject. It then reads the tag's
 * value and looks the result up in the parent document's screen-tag dictionary.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;
                // At runtime, a missing dispatcher means the notification is dropped silently
                // rather than handled on the calling thread.
                if (dispatcher == null) return;

                // BeginInvoke only queues the work, so the handler runs later on the dispatcher
                // thread, after this method has returned.
                dispatcher.BeginInvoke(delegate ()
                {
                    ExecuteProcessPropertyChanged(obj, e);
                });
            }
            else
            {
                ExecuteProcessPropertyChanged(obj, e);
            }
        }

        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // A null source is ignored outright and is not forwarded to the base class either.
            if (obj == null) return;
            // Checks run in order and the first match returns, so a source matching several fields
            // only ever reports the first name.
            if (obj == _selectionChanged)
            {
                SetChanging(SelectionChangedSuffix);
                return;
            }
            if (obj == m_exprSelectedIndex)
            {
                SetChanging(nameof(SelectedIndex));
                return;
            }
            if (obj == m_exprSelectedText)
            {
                SetChanging(nameof(SelectedText));
                return;
            }
            bool Need = false;
            // Only the listed property names of _gtItems map to "ItemsList". Other changes on
            // _gtItems fall through to the later checks and finally to the base class.
            if (obj == (object)_gtItems)
            {
                string strPropertyName = e.PropertyName;
                if ((strPropertyName == "Font") ||
                    (strPropertyName == "Font.Family") ||
                    (strPropertyName == "Font.Size") ||
                    (strPropertyName == "Font.Italic") ||
                    (strPropertyName == "Font.Bold") ||
                    (strPropertyName == "SelectedIndexHorizontal") ||
                    (strPropertyName == "SelectedIndexVertical") ||
                    (strPropertyName == "Items"))
                {
                    Need = true;
                }
            }
            if (Need)
            {
                SetChanging("ItemsList");
                return;
            }
            if (obj == (object)_esign)
            {
                SetChanging("ListEsign");
                return;
            }
            // The brush object and its Expression both report the same name, so a change from
            // either source looks identical downstream.
            if (obj == _background || obj == _background.Expression)
            {
                SetChanging("ListBackground");
                return;
            }
            if (obj == (object)_cornerRadius)
            {
                SetChanging("LBCornerRadius");
                return;
            }
            if (obj == _foreground || obj == _foreground.Expression)
            {
                SetChanging("ListForeground");
                return;
            }
            if (obj == _highlightItem || obj == _highlightItem.Expression)
            {
                SetChanging("ListHighlightItem");
                return;
            }
            if (obj == _numberOfDecimals)
            {
                // The interface name "INumberOfDecimals" is used here as the property name.
                SetChanging(nameof(INumberOfDecimals));
                return;
            }
            base.ProcessPropertyChanging(obj, e);
        }

        #region IScreenTag
        /// <summary>
        /// 將[@Screen.XXXXXXX]轉換為對應的Tag型態
        /// </summary>
        /// <param name="sTemp">@Screen.XXXXXXXXX</param>
        /// <returns>特定類別</returns>
        public ITypeString GetScreenTag(string sTemp, bool needHookEvent)
        {
            ITypeString tag = null;

            // A name such as "A.B" becomes "A.B._Name" and then "#A.B._Name". An input already
            // ending in "._Name" or starting with "#" is not given a second suffix or prefix.
            string sTag = sTemp.EndsWith("._Name") ? sTemp : sTemp + "._Name";
            if (!sTag.StartsWith("#"))
                sTag = "#" + sTag;

            // Without a compiled object the result is null, and no events are hooked.
            if (CompiledObject == null)
                return tag;

            if (needHookEvent)
            {
                // 監聽變動事件。
                // 事件有兩種，一種是 ScreenTagChanging 另一種是 ScreenTagChanged
                if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                {
                    CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(CompiledObject_ScreenTagChanged));
                }
                else if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                {
                    CompiledObject.ScreenTagChanged += new ScreenTagChangedHandler(CompiledObject_ScreenTagChanged);
                }

                if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                {
                    CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(CompiledObject_ScreenTagChanging));
                }
                else if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null)
                {
                    CompiledObject.ScreenTagChanging += new ScreenTagChangingHandler(CompiledObject_ScreenTagChanging);
                }
            }

            object v = CompiledObject.getScreenTagValue(sTag);
            // A null value becomes an empty string, so the enumerator is handed just "@".
            string val = (v == null) ? "" : v.ToString();

            GeneralTagEnumerator en = new
                GeneralTagEnumerator("@" + val, ParentDocument.ScreenTags.Dic);

            // Only the first token is examined, and a tag is searched for only when that token
            // parsed with AllRight.
            if (en.MoveNext() && en.Current.ErrorCode.Key == EnumTagStringErrors.AllRight)
            {
                ITypeString found = en.FindTag(en.Current);
                if (found != null)
                    tag = found;
            }

            // The enumerator is disposed whether or not a tag was found. A null return means no
            // matching tag.
            en.Dispose();
            return tag;
        }
        #endregion
    }
}
