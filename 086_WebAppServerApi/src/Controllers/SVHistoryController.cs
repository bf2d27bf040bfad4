/*
 * Exposes tag-history operations as HTTP POST endpoints, each binding a JSON body to a model and
 * forwarding its fields to the static SVHistory class. The read endpoints first turn the request's
 * date fields into a concrete start and end time: the tag's first recorded date up to now, Unix
 * milliseconds, or parsed strings with defaults. They then serialize what SVHistory returns into a
 * JSON string. The management endpoints pass SVHistory's bool or list result straight back to the
 * caller. The controller keeps no state between requests.
 */
using Kernel.AppClient;
using Microsoft.AspNetCore.Mvc;
using ZentaDex.Libs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using WebAppServerApi.Helpers;
using WebAppServerApi.Models;

namespace WebAppServerApi.Controllers
{
    /// <summary>
    /// The [controller] token takes the class name without its "Controller" suffix, so every action
    /// below is reached under /SVHistory/.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class SVHistoryController : ControllerBase
    {
        [HttpPost("LoadHistoryToTag")]
        public void LoadHistoryToTag([FromBody] LoadHistoryToTagModel model)
        {
            // A void action returns an empty success response, so the client learns nothing about
            // whether the copy worked unless SVHistory throws.
            SVHistory.LoadHistoryToTag(model.startDate, model.daysCount, model.sourceTagName, model.targetTagName, model.numberOfValues);
        }

        [HttpPost("getTagHistoric")]
        public string getTagHistoric([FromBody] HistoryTagModel model)
        {
            // The query covers the tag's whole stored history, from its first recorded date up to
            // the server's local current time.
            var fistRecordTime = HistoryClientHelper.GetFirstHistoricDate(model.tagName);
            var now = DateTime.Now;
            var results = SVHistory.getTagHistoric(model.tagName, fistRecordTime, now);
            return JsonHelper.ConvertToJsonString(results);
        }

        [HttpPost("getTagHistoric1")]
        public string getTagHistoric1([FromBody] HistoryTagModel model)
        {
            // Here the dates arrive as Unix milliseconds and are added to 1970-01-01 00:00. The
            // result has unspecified Kind, which ConvertTimeFromUtc treats as UTC before shifting
            // it to server-local time. For example, 86400000 becomes 1970-01-02 00:00 UTC, which
            // in a UTC+2 zone is 02:00 local.
            var dtUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var startTime = dtUnixEpoch.AddMilliseconds(model.startDate);
            var startday = TimeZoneInfo.ConvertTimeFromUtc(startTime, TimeZoneInfo.Local);
            var endTime = dtUnixEpoch.AddMilliseconds(model.endDate);
            var endday = TimeZoneInfo.ConvertTimeFromUtc(endTime, TimeZoneInfo.Local);
            var results = SVHistory.getTagHistoric(model.tagName, startday, endday);
            return JsonHelper.ConvertToJsonString(results);
        }

        [HttpPost("Create")]
        public bool Create([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.Create(model.HistoryName, model.ConnectionItem, model.Tags);
        }

        [HttpPost("Delete")]
        public bool Delete([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.Delete(model.HistoryName);
        }

        [HttpPost("AppendTags")]
        public bool AppendTags([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.AppendTags(model.HistoryName, model.Tags);
        }

        [HttpPost("RemoveTags")]
        public bool RemoveTags([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.RemoveTags(model.HistoryName, model.Tags);
        }

        [HttpPost("UpdateTagsDeadband")]
        public bool UpdateTagsDeadband([FromBody] HistoryRTManipulationModel model)
        {
            // The per-tag deadbands travel in TagsDeadbands rather than Tags, so only that field
            // of the shared model matters here.
            return SVHistory.UpdateTagsDeadband(model.HistoryName, model.TagsDeadbands);
        }

        [HttpPost("ChangeType")]
        public bool ChangeType([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.ChangeType(model.HistoryName, model.IsProperty, model.ConnectionItem);
        }

        [HttpPost("ChangeSettings")]
        public bool ChangeSettings([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.ChangeSettings(model.HistoryName, model.NeverDelete, model.DaysToKeep);
        }

        [HttpPost("AddSaveMode")]
        public bool AddSaveMode([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.AddSaveMode(model.HistoryName, model.Type, model.Param);
        }

        [HttpPost("RemoveSaveMode")]
        public bool RemoveSaveMode([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.RemoveSaveMode(model.HistoryName, model.Type);
        }

        [HttpPost("GetHistoryHeader")]
        public List<string> GetHistoryHeader([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.GetHistoryHeader(model.HistoryName);
        }

        [HttpPost("GetHistoryTagsList")]
        public List<string> GetHistoryTagsList([FromBody] HistoryRTManipulationModel model)
        {
            return SVHistory.GetHistoryTagsList(model.HistoryName);
        }

        [HttpPost("GetTagsByTimestamp")]
        public string getTagsByTimestamp([FromBody] HistoryTagModelByTimestamp model)
        {
            // A missing or unparseable bound falls back to a default: the start becomes 1970-01-01
            // and the end becomes the current local time. If both are absent, the full range up to
            // now is queried.
            var startDateNullable = SVHistory.tryParseDate(model.startDate);
            var endDateNullable = SVHistory.tryParseDate(model.endDate);
            var startDate = startDateNullable.HasValue ? startDateNullable.Value : new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var endDate = endDateNullable.HasValue ? endDateNullable.Value : DateTime.Now;
            var results = SVHistory.GetTagsByTimestamp(model.headers, model.tags,
                startDate, endDate, model.filterTag, model.filterValue, model.tsOffset);
            // Both a null result and an empty result produce an empty string, not "[]", so callers
            // must treat "" as "no rows".
            if (results == null) return "";
            if (results.Count == 0) return "";
            var jsonArray = new JsonArray();
            // Each result entry becomes one array element in the same order, and ToString then
            // emits the array as JSON text.
            results.ForEach(line =>
            {
                jsonArray.Add(line);
            });
            return jsonArray.ToString();
        }

        [HttpPost("ExportTagsByTimestamp")]
        public bool ExportTagsByTimestamp([FromBody] HistoryTagModelByTimestamp model)
        {
            var startDateNullable = SVHistory.tryParseDate(model.startDate);
            var endDateNullable = SVHistory.tryParseDate(model.endDate);
            var startDate = startDateNullable.HasValue ? startDateNullable.Value : new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var endDate = endDateNullable.HasValue ? endDateNullable.Value : DateTime.Now;
            SVHistory.ExportTagsByTimestamp(model.filePath, model.headers, model.tags,
                startDate, endDate, model.filterTag, model.filterValue, model.tsOffset);
            // The action reports true whenever the export call returns. A failure only reaches the
            // client as an exception from ExportTagsByTimestamp.
            return true;
        }

        [HttpPost("ChangeTableType")]
        public bool ChangeTableType([FromBody] ChangeTableTypeModel model)
        {
            // The model's StoreQUality flag is forwarded unchanged along with the document, table
            // type and table name.
            return SVHistory.ChangeTableType(model.DocName, model.TableType, model.TableName, model.StoreQUality);
        }
    }
}
