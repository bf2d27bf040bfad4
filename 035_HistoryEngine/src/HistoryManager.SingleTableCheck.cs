/*
 * Keeps a document's history table in step with its tags and drops the document from the shared
 * maps. UnloadSingleTable removes the cached tag list and every name entry that point to the
 * matched document from TagsByDocument and documentsByName. CheckSingleTable connects through the
 * default item's connection and creates the table when absent. It then adds missing value, quality
 * and formatted-timestamp columns, drops columns of tags no longer present, and stores the column
 * order on the document. It returns false on any early exit, otherwise the AND of every schema
 * change's result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Editors;
using Kernel;
using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

using HistoryEditor;

namespace HistoryEngine
{
  public partial class HistoryManager
  {
    public void UnloadSingleTable(HistoryDocument doc)
    {
      DocumentMatcher matcher = new DocumentMatcher();
      matcher.referenceDocument = doc;

      if (matcher.referenceDocument == null)
        return;

      if (this.TagsByDocument == null)
        return;

      // The key removed is the first one that MatchesFullName accepts for doc, so it need not be
      // doc itself; with no match nothing is touched.
      matcher.lastDocument = this.TagsByDocument.Keys.FirstOrDefault(matcher.MatchesFullName);

      if (matcher.lastDocument == null)
        return;

      if (this.TagsByDocument.ContainsKey(matcher.lastDocument))
      {
        List<ITag> tags = null;

        this.TagsByDocument.TryRemove(matcher.lastDocument, out tags);
      }

      if (this.documentsByName != null)
      {
        // Matching entries are gathered into a list first and removed afterwards; a key already
        // gone is skipped.
        var documentsInSameTable = this.documentsByName.Where(matcher.ValueIsLastDocument).ToList();
        foreach (var relatedDocument in documentsInSameTable)
        {
          HistoryDocument toRemove;
          if (!this.documentsByName.ContainsKey(relatedDocument.Key))
            continue;
          this.documentsByName.TryRemove(relatedDocument.Key, out toRemove);
        }
      }
    }

    public bool CheckSingleTable(HistoryDocument doc, bool checkIsEnabled)
    {
      if (doc == null)
        return false;

      HistoryItem firtItem = doc.DefaultItem;
      if (firtItem == null)
        return false;

      if (string.IsNullOrEmpty(firtItem.DatabaseConnection))
        return false;

      if (!this.TagsByDocument.TryGetValue(doc, out List<ITag> tags))
        return false;
      DatabaseManager odbcManager = GetDatabaseManager(firtItem.DatabaseConnection);
      if (odbcManager == null)
        return false;

      // The save trigger is evaluated before connecting, so a disabled document never opens a
      // connection.
      if (checkIsEnabled && !doc.EvaluateSaveTrigger())
        return false;

      if (!odbcManager.TryConnect(10))
        return false;

      if (!odbcManager.CheckTableExists(doc.TableName))
      {
        // If BuildDatabaseItems returns null, no table is created but the column checks below
        // still run.
        List<DataBaseItems> columns = BuildDatabaseItems(doc);
        if (columns != null)
        {
          if (!odbcManager.CreateTable(doc.TableName, columns))
            return false;

          string s = String.Format(StringTable.History_SingleTable_CreateTable, doc.Name, doc.TableName);
          RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Editor, s);
        }
      }

      bool returnValue = true;

      var columnsInTable = odbcManager.GetColumnsName(doc.TableName);

      // Case-insensitive keys let database-reported names match the lowercased names built below;
      // the constructor throws if two reported names differ only by case.
      Dictionary<string, string> columInDictionary = new Dictionary<string, string>(
        columnsInTable,
        StringComparer.InvariantCultureIgnoreCase);

      // The tsformatted column is needed only when a timestamp format index other than 0 is set.
      if (doc.DefaultItem != null && doc.DefaultItem.TsFormatTypeIndex != 0 && !columInDictionary.ContainsKey("tsformatted"))
      {
        string tsType = "VARCHAR";
        if (odbcManager.IsOracle)
        {
          tsType += "(1000)";
        }
        else
        {
          if (odbcManager.IsOdbcMySql())
          {
            tsType += "(1000)";
          }
          else
          {
            if (odbcManager.IsSqlClient)
            {
              tsType += "(MAX)";
            }
          }
        }

        // For CreateColumn, -1 counts as success; any other result clears returnValue, but later
        // columns are still attempted.
        returnValue &= odbcManager.CreateColumn(doc.TableName, "tsformatted", tsType) == -1;
      }

      List<string> tagNames = new List<string>();

      ////Second step. Create all column that don't exist.
      
      foreach (ITag tag in tags)
      {
        // A tag formatted as "Pump1" maps to columns "pump1_value" and "pump1_quality".
        var tagname = FormatTagName(tag.Name.ValueString);
        if (!columInDictionary.ContainsKey(tagname.ToLower() + "_value"))
        {
          string valueType = "VARCHAR";
          if (odbcManager.IsOracle)
          {
            valueType += "(1000)";
          }
          else
          {
            if (odbcManager.IsOdbcMySql())
            {
              valueType += "(1000)";
            }
            else
            {
              if (odbcManager.IsSqlClient)
              {
                valueType += "(MAX)";
              }
            }
          }

          returnValue &= odbcManager.CreateColumn(doc.TableName, tagname.ToLower() + "_value", valueType) == -1;
        }

        // StoreQuality works both ways: quality columns are added when it is set and deleted when
        // it is cleared.
        if (doc.StoreQuality)
        {
          if (!columInDictionary.ContainsKey(tagname.ToLower() + "_quality"))
            returnValue &= odbcManager.CreateColumn(doc.TableName, tagname.ToLower() + "_quality", "INTEGER") == -1;
        }
        else
        {
          if (columInDictionary.ContainsKey(tagname.ToLower() + "_quality"))
            returnValue &= !(odbcManager.DeleteColumn(doc.TableName, tagname.ToLower() + "_quality") == -1);
        }

        tagNames.Add(tagname);
      }
      ////Third step. Delete all column that don't belong to any tag.

      List<string> dataColumns = columInDictionary.Keys.Where(DelegateCache.Instance.IsDataTag).ToList();

      foreach (string columnBuildFromTag in dataColumns)
      {
        TagEqualityChecker checker = new TagEqualityChecker();
        // The tag part is everything before the last underscore, so "pump_a_value" yields
        // "pump_a", compared case-insensitively with the current tag names.
        checker.expectedTag = columnBuildFromTag.Substring(0, columnBuildFromTag.LastIndexOf("_"));
        if (tagNames.FirstOrDefault(checker.EqualsIgnoreCase) != null)
          continue;

        returnValue &= !(odbcManager.DeleteColumn(doc.TableName, columnBuildFromTag) == -1);
      }

      //Fourth step. Update columns order.
      Dictionary<string, int> columnsOrder = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
      // When names repeat ignoring case, the first position reported is kept.
      foreach (KeyValuePair<string, int> keyValuePair in odbcManager.GetColumnsNameOrderByPostion(doc.TableName))
      {
        if (!columnsOrder.ContainsKey(keyValuePair.Key))
          columnsOrder.Add(keyValuePair.Key, keyValuePair.Value);
      }
      // The order map is rebuilt from the table after every change above, replacing the previous
      // one.
      doc.SingleTableColumnsOrder = columnsOrder;
      return returnValue;
    }
  }
}
