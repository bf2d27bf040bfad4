/*
 * Writes a value edited in a tree-list row back to its tag. UpdateTagValue walks up from the
 * edited visual to its TreeListItem and rebuilds the tag's full name with BuildTagFullName. It
 * then takes one of three paths: it mirrors the value of a system tag, copies the value of a tag
 * named with "@", or parses the row text by the tag's type and reads the stored result back into
 * the row. The engine-name event is subscribed only while that write runs and hands out one lazily
 * created EngineInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Aga.Controls.Tree;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Converters;
using DataTreeViewer.Engines;

#nullable disable
namespace DataTreeViewer
{
  public partial class DataWatcher : UserControl, IEventHandler
  {
    private void UpdateTagValue(object o)
    {
      this.selNode = WPFHelper.GetVisualParent<TreeListItem>(o as Visual);
      if (this.selNode == null || this.selNode.Node == null)
        return;
      RowStruct rowStruct = this.selNode.Node.Tag as RowStruct;
      if (rowStruct == null || rowStruct.isReadOnlyValue)
        return;
      if (rowStruct.type != null && rowStruct.type != typeof (string) && rowStruct.rowType != RowStructType.Tag)
        return;
      // The field must be cleared first because BuildTagFullName prepends into this shared field
      // instead of starting from an empty string.
      this.tagFullName = "";
      // If the built name begins with a dot, that one leading character is dropped; otherwise the
      // name is kept as built.
      this.tagFullName = this.BuildTagFullName(this.selNode.Node).StartsWith(".") ? this.tagFullName.Substring(1, this.tagFullName.Length - 1) : this.tagFullName;
      if (rowStruct.tag == null || rowStruct.tag.Tag == null)
        return;
      string str = rowStruct.tag.Tag.ToString();
      // A leading "@" on the tag text is removed before the property lookup.
      if (str.StartsWith("@"))
        str = str.Substring(1);
      try
      {
        string managerNameFromTagName = ViewerTagManager.GetManagerNameFromTagName(this.tagFullName);
        // The name is compared with "SystemTags" ignoring case; for these tags the row only takes
        // the tag's current string, and nothing is written.
        if (managerNameFromTagName != null && managerNameFromTagName.ToUpper() == "SystemTags".ToUpper())
        {
          rowStruct.value = rowStruct.tag.ValueString;
          return;
        }
        // The handler is attached before any property lookup and detached in finally, so it takes
        // effect only during this update.
        Kernel.Tag.TagProperty.GetEngineNameEvent += new TagProperty.GetEngineName(this.GetEngineInfo);
        ITagProperty tagProperty = ViewerTagManager.GetTagProperty(str, false);
        if (tagProperty == null)
          return;
        // A row value that begins with "@" names another tag. That tag's value is copied into this
        // tag and shown in the row's second text box, formatted by the exponential converter for
        // Float tags.
        if (rowStruct.value.StartsWith("@"))
        {
          ITagProperty property = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(rowStruct.value.Substring(1)), false);
          if (property == null)
            return;
          tagProperty.ValueScript = property.ValueScript;
          List<PhiTextBox> textBoxes = WPFHelper.FindAllVisualChild<PhiTextBox>(selNode);
          if (property.Type.Equals(EnumTagType.Float))
          {
            ExponentialToDoubleConverter toDoubleConverter = new ExponentialToDoubleConverter();
            textBoxes[1].Valor = toDoubleConverter.Convert(property.ValueReal, typeof (double), null, Thread.CurrentThread.CurrentCulture).ToString();
          }
          else
            textBoxes[1].Valor = (string) property.ValueScript;
          return;
        }
        EnumTagType type = tagProperty.Type;
        if (type.Equals(EnumTagType.Boolean))
        {
          bool result;
          int intResult;
          double doubleResult;
          // Boolean tags accept "true" or "false", or any integer or number, where zero means
          // false and any other value true, so "2.5" gives true; text matching none of these
          // leaves the tag unchanged.
          if (bool.TryParse(rowStruct.value.ToString(), out result))
            tagProperty.ValueScript = (ScriptVar) rowStruct.value.ToString();
          else if (int.TryParse(rowStruct.value.ToString(), out intResult))
          {
            if (intResult == 0)
              tagProperty.ValueScript = (ScriptVar) false;
            else
              tagProperty.ValueScript = (ScriptVar) true;
          }
          else if (double.TryParse(rowStruct.value.ToString(), out doubleResult))
          {
            if (doubleResult == 0.0)
              tagProperty.ValueScript = (ScriptVar) false;
            else
              tagProperty.ValueScript = (ScriptVar) true;
          }
        }
        else if (type.Equals(EnumTagType.Float))
        {
          ExponentialToDoubleConverter toDoubleConverter = new ExponentialToDoubleConverter();
          // Float text is parsed through the converter's ConvertBack using the current thread's
          // culture.
          tagProperty.ValueScript = (ScriptVar) toDoubleConverter.ConvertBack(rowStruct.value, typeof (double), null, Thread.CurrentThread.CurrentCulture).ToString();
        }
        else if (type.Equals(EnumTagType.DateTime))
        {
          DateTime result;
          // A date that fails to parse is still passed on as raw text through ValueScript.
          if (DateTime.TryParse(rowStruct.value, out result))
            tagProperty.ValueDateTime = result;
          else
            tagProperty.ValueScript = (ScriptVar) rowStruct.value;
        }
        else
          tagProperty.ValueScript = (ScriptVar) rowStruct.value;
        // The stored value is read back so the row shows what the tag actually holds, with Float
        // values formatted by the converter.
        if (tagProperty.Type.Equals(EnumTagType.Float))
        {
          ExponentialToDoubleConverter toDoubleConverter = new ExponentialToDoubleConverter();
          rowStruct.value = toDoubleConverter.Convert(tagProperty.ValueReal, typeof (double), null, Thread.CurrentThread.CurrentCulture).ToString();
        }
        else
          rowStruct.value = (string) tagProperty.ValueScript;
      }
      catch (Exception ex)
      {
        // Any failure during the write is logged instead of being thrown to the caller.
        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.SystemTag, "Data Watcher Update Value changed -- ", ex);
      }
      finally
      {
        Kernel.Tag.TagProperty.GetEngineNameEvent -= new TagProperty.GetEngineName(this.GetEngineInfo);
      }
    }

    private EngineInfo GetEngineInfo()
    {
      // Created on first request and then reused for every later request from this control.
      if (this.engineInfo == null)
        this.engineInfo = new EngineInfo(eventFactory);
      return this.engineInfo;
    }

    /// <summary>
    /// Walks from the node toward the root, prepending each parented node's tagName to the field. A
    /// parentless node with a Tag sets the field to its own name alone, and one without a Tag
    /// leaves the field unchanged.
    /// </summary>
    private string BuildTagFullName(TreeNode o)
    {
      if (o.Parent != null)
      {
        this.tagFullName = ((RowStruct) o.Tag).tagName + this.tagFullName;
        this.BuildTagFullName(o.Parent);
      }
      else if (o.Tag != null)
      {
        this.tagFullName = ((RowStruct) o.Tag).tagName;
      }
      return this.tagFullName;
    }
  }
}
