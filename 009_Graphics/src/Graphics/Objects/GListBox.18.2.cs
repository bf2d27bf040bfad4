/*
 * Turns property notifications from the list box's sub-objects into the list box's own named
 * changes, and resolves screen tags through the compiled object. At runtime, property-changed
 * handling is queued on the dispatcher; in design mode it runs at once. Property-changing handling
 * compares the sender by reference against each owned field and raises the matching change name.
 * Screen tag lookup builds a "#…._Name" key, reads its value from the compiled object and looks up
 * the resulting "@" tag in the parent document's screen tags.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Graphics.Objects
{
    #region Contracts
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        protected override void ProcessPropertyChanged(Object obj, PropertyChangedEventArgs e)
        {
            // Outside runtime, ExecuteProcessPropertyChanged runs synchronously on the calling
            // thread.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime == false)
            {
                ExecuteProcessPropertyChanged(obj, e);

                return;
            }

            // At runtime without a dispatcher, the notification is dropped rather than run on the
            // current thread.
            if (DispatcherObject == null)
            {
                return;
            }

            // BeginInvoke queues the work and returns at once, so the change is handled later on
            // the dispatcher's thread.
            DispatcherObject.BeginInvoke(new Action(() => ExecuteProcessPropertyChanged(obj, e)));
        }

        protected override void ProcessPropertyChanging(Object obj, PropertyChangingEventArgs e)
        {
            if (obj == null)
            {
                return;
            }

            // Checks run in order and the first match wins. An _gtItems notification whose
            // property name fails IsItemsListProperty falls through to the later checks.
            if (obj == this._selectionChanged)
            {
                SetChanging(SelectionChangedSuffix);
            }
            else if (obj == this.m_exprSelectedIndex)
            {
                SetChanging("SelectedIndex");
            }
            else if (obj == this.m_exprSelectedText)
            {
                SetChanging("SelectedText");
            }
            else if (obj == this._gtItems && IsItemsListProperty(e.PropertyName))
            {
                SetChanging("ItemsList");
            }
            else if (obj == this._esign)
            {
                SetChanging("ListEsign");
            }
            else if (obj == this._background || obj == this._background.Expression)
            {
                SetChanging("ListBackground");
            }
            else if (obj == this._cornerRadius)
            {
                SetChanging("LBCornerRadius");
            }
            else if (obj == this._foreground || obj == this._foreground.Expression)
            {
                SetChanging("ListForeground");
            }
            else if (obj == this._highlightItem || obj == this._highlightItem.Expression)
            {
                SetChanging("ListHighlightItem");
            }
            else if (obj == this._numberOfDecimals)
            {
                SetChanging("INumberOfDecimals");
            }
            else
            {
                // Senders not owned by this control go to the base class handling.
                base.ProcessPropertyChanging(obj, e);
            }
        }

        private static bool IsItemsListProperty(string propertyName)
        {
            // Only font-related names, Items and the two selected-index names count as ItemsList
            // changes. Any other name, null included, returns false.
            switch (propertyName)
            {
                case "Font":
                case "Items":
                case "Font.Bold":
                case "Font.Size":
                case "Font.Family":
                case "Font.Italic":
                case "SelectedIndexHorizontal":
                case "SelectedIndexVertical":
                    return true;
                default:
                    return false;
            }
        }

        public Kernel.Tag.ITypeString GetScreenTag(string sTemp, bool needHookEvent)
        {
            ITypeString res = null;
            string _sTemp;
            // The key is normalized: "Tag1" becomes "Tag1._Name" and then "#Tag1._Name". An input
            // already ending in "._Name" or starting with "#" keeps that part.
            if (sTemp.EndsWith("._Name"))
            {
                _sTemp = sTemp;
            }
            else
            {
                _sTemp = sTemp + "._Name";
            }
            if (!_sTemp.StartsWith("#"))
            {
                _sTemp = "#" + _sTemp;
            }
            if (CompiledObject != null)
            {
                if (needHookEvent)
                {
                    // Reflection checks for a Register method first and uses the event only when
                    // that method is absent. Each call with needHookEvent true adds the handlers
                    // again.
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                        CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(this.CompiledObject_ScreenTagChanged));
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                        CompiledObject.ScreenTagChanged += new ScreenTagChangedHandler(this.CompiledObject_ScreenTagChanged);
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                        CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(this.CompiledObject_ScreenTagChanging));
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null)
                        CompiledObject.ScreenTagChanging += new ScreenTagChangingHandler(this.CompiledObject_ScreenTagChanging);
                }
                object value = CompiledObject.getScreenTagValue(_sTemp);
                if (value == null)
                {
                    // A missing value becomes an empty string, so the enumerator receives just
                    // "@".
                    value = "";
                }
                string tagName = value.ToString();
                GeneralTagEnumerator enmerator = new GeneralTagEnumerator("@" + tagName, ParentDocument.ScreenTags.Dic);
                // Only the first enumerated entry is checked. FindTag runs only when its error
                // code equals the enum's default value.
                if (enmerator.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> pair = enmerator.Current.ErrorCode;
                    if (pair.Key == default(EnumTagStringErrors))
                    {
                        res = enmerator.FindTag(enmerator.Current);
                    }
                }

                enmerator.Dispose();
            }

            // Returns null when there is no compiled object, no entry is found or an error code is
            // set.
            return res;
        }
    }
    #endregion
}
