/*
 * Mirrors the list box's current item into its bound selected-text and selected-index expressions
 * and copies that item's font onto the list box. It also resolves a screen tag name through
 * CompiledObject, optionally subscribing to that object's tag change notifications. Expression
 * writes are wrapped in an InUndoRedo flag that is raised only for the assignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using Kernel;
using Kernel.Tag;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region 内部函数        
        /// <summary>
        /// A null item or an empty SelectedText binding leaves the expression untouched. An item
        /// with null Content produces an empty string, and the expression is only assigned when its
        /// text actually differs.
        /// </summary>
        private void UpdateSelectedText(ListBoxItem lbi)
        {
            string sText = "";
            if (lbi == null)
                return;
            if (SelectedText.Expr == "")
                return;
            if (lbi.Content != null)
                sText = lbi.Content.ToString();
            if (m_exprSelectedText.Expression != sText)
            {
                m_exprSelectedText.InUndoRedo = true;
                m_exprSelectedText.Expression = sText;
                m_exprSelectedText.InUndoRedo = false;
            }
        }
        /// <summary>
        /// No selection (null item) is handled before the binding check, so "-1" is written even
        /// when SelectedIndex.Expr is empty. That write is skipped only if the expression already
        /// holds "-1".
        /// </summary>
        private void UpdateSelectedIndex(ListBoxItem lbi)
        {
            int iIndex;
            string sIndex = "";
            if (lbi == null)
            {
                sIndex = "-1";
                if (m_exprSelectedIndex.Expression != "-1")
                {
                    if (!string.IsNullOrEmpty(sIndex))
                    {
                        m_exprSelectedIndex.InUndoRedo = true;
                        m_exprSelectedIndex.Expression = sIndex;
                        m_exprSelectedIndex.InUndoRedo = false;
                    }
                }
                return;
            }
            if (string.IsNullOrEmpty(SelectedIndex.Expr))
                return;
            string sSelectedIndex = m_exprSelectedIndex.Expression;
            // This is the item's position in Items, so the third item gives "2". An item not found
            // in Items yields -1.
            iIndex = ((ListBox)m_oListBox).Items.IndexOf(lbi);
            if (sSelectedIndex != iIndex.ToString())
            {
                m_exprSelectedIndex.InUndoRedo = true;
                m_exprSelectedIndex.Expression = iIndex.ToString();
                m_exprSelectedIndex.InUndoRedo = false;
            }
        }
        /// <summary>
        /// When any of the five font properties differ, all five are copied from the item onto the
        /// list box. A null item changes nothing.
        /// </summary>
        private void UpdateListStyle(ListBoxItem lbi)
        {
            if (lbi == null)
                return;
            if (((ListBox)m_oListBox).FontFamily != lbi.FontFamily
                || ((ListBox)m_oListBox).FontSize != lbi.FontSize
                || ((ListBox)m_oListBox).FontStyle != lbi.FontStyle
                || ((ListBox)m_oListBox).FontStretch != lbi.FontStretch
                || ((ListBox)m_oListBox).FontWeight != lbi.FontWeight)
            {
                ((ListBox)m_oListBox).FontFamily = lbi.FontFamily;
                ((ListBox)m_oListBox).FontSize = lbi.FontSize;
                ((ListBox)m_oListBox).FontStyle = lbi.FontStyle;
                ((ListBox)m_oListBox).FontStretch = lbi.FontStretch;
                ((ListBox)m_oListBox).FontWeight = lbi.FontWeight;
            }
        }
        /// <summary>
        /// The name gets a "._Name" suffix and a "#" prefix, so "Tank1" becomes "#Tank1._Name". The
        /// method returns the tag value as text, or "" when there is no compiled object or the
        /// value is null.
        /// </summary>
        public string GetScreenTagName(string sTemp, bool needHookEvent)
        {
            string sName = "";
            if (!sTemp.EndsWith("._Name"))
                sTemp = sTemp + "._Name";
            sName = sTemp;
            if (CompiledObject != null)
            {
                if (!sName.StartsWith("#"))
                    sName = "#" + sName;                 //如果变量名称本身没有#，就把#加上，适应ScreenTag和Tag的写法上的区别。
                object oScreenTagValue;
                if (needHookEvent)                       //别的对象如果持有它的对象ui_p_...这种对象直接不需要钩住变化，会有麻烦
                {
                    // Reflection picks the registration method when the object has one and falls
                    // back to the event otherwise. At most one subscription path is used per
                    // notification kind.
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                        CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(CompiledObject_ScreenTagChanged));
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                        CompiledObject.ScreenTagChanged += new ScreenTagChangedHandler(CompiledObject_ScreenTagChanged);   //判断是否为这个对象引起的变化，并进行相应的操作
                    if (CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                        CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(CompiledObject_ScreenTagChanging));
                    else if (CompiledObject.GetType().GetEvent("ScreenTagChanging") != null)
                        CompiledObject.ScreenTagChanging += new ScreenTagChangingHandler(CompiledObject_ScreenTagChanging);    //对变量变化进行预先处理;一个对象里面可能有两个变量发生变化，需要hook住连个变量发生变化的最早时间，才能进行预先处理。
                }
                // The lookup runs whether or not hooking was requested.
                oScreenTagValue = CompiledObject.getScreenTagValue(sName);
                if (oScreenTagValue != null)
                    sName = oScreenTagValue.ToString();
                else
                    sName = "";
            }
            else
                sName = "";
            return sName;
        }
        #endregion
    }
}
