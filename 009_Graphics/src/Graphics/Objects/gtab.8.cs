/*
 * Picks which tabs of the wrapped TabControl can be shown and selected, and hands that control out
 * for preview. Visibility comes from the live TabItem once isLoaded is set, and from the
 * configured column field's expression before that. Enabled state always comes from the live item.
 * CheckBoundaries and ChangeSelectedIndex both select the first tab at or after an index that is
 * enabled and visible, and CheckBoundaries also wraps round to earlier tabs.
 */
using ConfigSuite;
using Editors;
using Graphics.Objects.Properties;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        public bool IsTabItemVisible(int index)
        {
            if (this.isLoaded)
            {
                if (this.m_oTab.Items[index] is TabItem oTabItem)
                    return oTabItem.IsVisible;

                return false;
            }

            if (this.m_oTab.Items.Count > index)
            {
                var oGTabItem = this.tabConfig.ColumnsFields[index];

                // Before loading, the expression counts only if it parses as a boolean literal
                // such as "false". A missing, empty or non-literal expression falls through and
                // counts as visible.
                if (oGTabItem.IsVisible != null && !string.IsNullOrEmpty(oGTabItem.IsVisible.Expression))
                {
                    if (bool.TryParse(oGTabItem.IsVisible.Expression, out bool b))
                        return b;
                }

                return true;
            }
            return false;
        }

        public void setIsEnabled(int index, bool isEnabled)
        {
            if (this.m_oTab.Items.Count > index)
            {
                if (this.m_oTab.Items[index] is TabItem oTabItem)
                {
                    // Both flags change only when the item's content is a ScrollViewer, and
                    // otherwise nothing is set.
                    if (oTabItem.Content is ScrollViewer sv)
                    {
                        sv.IsEnabled = isEnabled;
                        oTabItem.IsEnabled = isEnabled;
                    }
                }
            }
        }

        private bool IsTabItemEnabled(int index)
        {
            if (this.m_oTab.Items.Count > index)
            {
                if (this.m_oTab.Items[index] is TabItem oTab)
                    return oTab.IsEnabled;
            }
            return false;
        }

        private void CheckBoundaries(int index)
        {
            bool bFound = false;

            for (int i = index; i < this.m_oTab.Items.Count; i++)
            {
                bFound = IsTabItemEnabled(i) && IsTabItemVisible(i);

                if (bFound)
                {
                    this.m_oTab.SelectedIndex = i;
                    break;
                }
            }

            if (bFound)
                return;

            // This wraps round. With four tabs, index 2, tabs 2 and 3 disabled and tab 1 usable,
            // the first loop finds nothing and this one selects 1. If no tab qualifies,
            // SelectedIndex stays as it was.
            for (int i = 0; i < index; i++)
            {
                if (IsTabItemEnabled(i) && IsTabItemVisible(i))
                {
                    this.m_oTab.SelectedIndex = i;
                    return;
                }
            }
        }

        public void ChangeSelectedIndex(int index)
        {
            // This searches forward only, with no wrap, so with no usable tab at or after index
            // the selection is unchanged.
            for (int i = index; i < this.m_oTab.Items.Count; i++)
            {
                if (IsTabItemEnabled(i) && IsTabItemVisible(i))
                {
                    this.m_oTab.SelectedIndex = i;
                    break;
                }
            }
        }

        #region IGObject

        public override string getIndex()
        {
            return "tab";
        }

        #endregion

        #region IPreviewObject
        public TabControl GetPreviewObject()
        {
            // The Component getter runs only for its effect, and its value is discarded before
            // m_oTab is returned.
            _ = this.Component;

            return this.m_oTab;
        }
        #endregion
    }
}
