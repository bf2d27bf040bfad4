/*
 * Decides whether a grid row's tag is connected to a driver by resolving the name through a
 * GeneralTagEnumerator and its TagManager, then checking communication addresses: the tag's own,
 * its parent vector's, or those of the elements and members it contains. The lookup runs under a
 * lock on the manager, and any exception is logged as a warning and turns into false.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using ConfigSuite;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Controls;

namespace Editors.Controls;

public partial class TagsGrid : DataGridFix, IDisposable, IComponentConnector, IStyleConnector
{
  /// <summary>
  /// serverTag may be passed as null, in which case it is looked up from the manager by the row's
  /// tag name.
  /// </summary>
  private bool HasDriverConnection(TagsListItem item, ITag serverTag)
  {
    if (string.IsNullOrEmpty(item.Tag))
      return false;

    // A server only counts when it is non-null and differs from the text of ServerType.NONE.
    bool HasServer(string server) => server != null && server != ServerType.NONE.ToString();
    bool HasGroup(string group) => group != wildcardGroup && !string.IsNullOrEmpty(group);

    GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + item.Tag, null);
    try
    {
      if (!tagEnumerator.MoveNext())
        return false;

      string prefix = "@";
      // If the enumerated main tag is unknown, the lookup is retried without its leading "@".
      TagManager tagManagerFromTagName = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag);
      if (tagManagerFromTagName == null && tagEnumerator.Current.MainTag.StartsWith(prefix))
        tagManagerFromTagName = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag.Substring(1));

      try
      {
        if (tagManagerFromTagName == null)
          return false;

        lock (tagManagerFromTagName)
        {
          ITypeString found = tagEnumerator.FindTag(tagEnumerator.Current);
          if (serverTag == null)
            serverTag = tagManagerFromTagName.GetTag(item.Tag, false);
          // A dummy result for a name that itself starts with "@" is retried without that prefix.
          if (TagManager.IsDummyTag(serverTag) && item.Tag.StartsWith(prefix))
            serverTag = tagManagerFromTagName.GetTag(item.Tag.Substring(1), false);

          if (!TagManager.IsDummyTag(serverTag))
          {
            // For an element name such as "V[3]", the text before the last "[" gives "V", and the
            // element counts as connected when that parent dynamic vector has a server; a parent
            // group is not considered here.
            if (item.Tag.EndsWith("]"))
            {
              string vectorName = item.Tag.Substring(0, item.Tag.LastIndexOf("["));
              GeneralTagEnumerator vectorEnumerator = new GeneralTagEnumerator("@" + vectorName, null);
              if (vectorEnumerator.MoveNext()
                  && vectorEnumerator.FindTag(vectorEnumerator.Current) is DynamicVector parentVector
                  && HasServer(parentVector.CommUri.Server))
                return true;
            }
            // Unlike the checks below, a server equal to dummyServer is rejected here.
            return (serverTag.CommUri.Server != dummyServer && HasServer(serverTag.CommUri.Server))
                   || HasGroup(serverTag.CommUri.Group);
          }

          if (found is DynamicVector dynamicVector)
          {
            // Elements are scanned only when the vector's size is positive, and only their servers
            // are checked; otherwise the vector's own address decides.
            if (dynamicVector.Size1.ValueInt > 0)
            {
              dynamicVector.Reset();
              while (dynamicVector.MoveNext())
              {
                if (dynamicVector.Current is ITag element && HasServer(element.CommUri.Server))
                  return true;
              }
            }
            return (dynamicVector.CommUri.Server != dummyServer && HasServer(dynamicVector.CommUri.Server))
                   || HasGroup(dynamicVector.CommUri.Group);
          }

          if (found is TagManager tagManager)
          {
            // Plain tags, elements of non-dynamic vectors, and tags of one nested manager level
            // are checked, while dynamic vectors among the members are skipped.
            foreach (object current in (IList<object>) tagManager.Tags)
            {
              ITypeString member = (ITypeString) current;
              if (member is ITag tag)
              {
                if (HasServer(tag.CommUri.Server) || HasGroup(tag.CommUri.Group))
                  return true;
              }
              else if (member is DynamicVector)
              {
                continue;
              }
              else if (member is AbstractVector abstractVector)
              {
                abstractVector.Reset();
                while (abstractVector.MoveNext())
                {
                  if (abstractVector.Current is ITag element
                      && (HasServer(element.CommUri.Server) || HasGroup(element.CommUri.Group)))
                    return true;
                }
              }
              else if (member is TagManager nestedManager)
              {
                foreach (object nestedCurrent in (IList<object>) nestedManager.Tags)
                {
                  if ((ITypeString) nestedCurrent is ITag nestedTag
                      && (HasServer(nestedTag.CommUri.Server) || HasGroup(nestedTag.CommUri.Group)))
                    return true;
                }
              }
            }
          }
          return false;
        }
      }
      catch (Exception ex)
      {
        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Editors, "Driver Tag configuration -- ", ex);
        return false;
      }
    }
    finally
    {
      // The enumerator is disposed on every return path, including early returns and after an
      // exception.
      tagEnumerator.Dispose();
    }
  }
}
