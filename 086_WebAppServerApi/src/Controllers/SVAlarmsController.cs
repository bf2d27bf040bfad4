/*
 * Exposes the static SVAlarms alarm API over HTTP. Each action binds a JSON body to a model,
 * passes its fields straight to one SVAlarms method and returns that method's result, so the
 * controller holds no state and every rule on tags, limits or alarm names lives in SVAlarms.
 * Setter actions return nothing, so a call that completes yields an empty 200 response. The two
 * CSV actions hold the only local logic: they default missing dates to a wide range, and
 * GetAlarmsToCsv builds the CSV lines itself inside a JSON array.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using ZentaDex.Libs;
using WebAppServerApi.Models;
using WebAppServerApi.Helpers;
using Kernel.Alarm;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using System.Text.Json.Nodes;

namespace WebAppServerApi.Controllers
{
    /// <summary>
    /// The [controller] token takes the class name without its Controller suffix, so every action
    /// is reached at SVAlarms/&lt;action name&gt;; ApiController makes a body that fails to bind
    /// return 400 before any action body runs.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class SVAlarmsController : ControllerBase
    {

        /// <summary>
        /// Every action here, the read-only ones included, is registered only for POST; actions
        /// with a model read just the fields their SVAlarms call needs and ignore the rest of the
        /// body.
        /// </summary>
        [HttpPost("EnableBooleanTrue")]
        public void EnableBooleanTrue([FromBody] AlarmModel model)
        {
            SVAlarms.EnableBooleanTrue(model.Tag);
        }
        /// <summary>
        /// The 1 suffix marks the route that also forwards Message and Priority, while the
        /// unsuffixed route calls the shorter SVAlarms overload without them.
        /// </summary>
        [HttpPost("EnableBooleanTrue1")]
        public void EnableBooleanTrue1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableBooleanTrue(model.Tag, model.Message, model.Priority);
        }

        [HttpPost("EnableBooleanFalse")]
        public void EnableBooleanFalse([FromBody] AlarmModel model)
        {
            SVAlarms.EnableBooleanFalse(model.Tag);
        }
        [HttpPost("EnableBooleanFalse1")]
        public void EnableBooleanFalse1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableBooleanFalse(model.Tag, model.Message, model.Priority);
        }

        [HttpPost("DisableBooleanTrue")]
        public void DisableBooleanTrue([FromBody] AlarmModel model)
        {
            SVAlarms.DisableBooleanTrue(model.Tag);
        }

        [HttpPost("DisableBooleanFalse")]
        public void DisableBooleanFalse([FromBody] AlarmModel model)
        {
            SVAlarms.DisableBooleanFalse(model.Tag);
        }

        /// <summary>
        /// Limit is forwarded unchanged, and nothing here compares it with the Lo, Hi or HiHi
        /// limits, so any ordering between the four analog levels is left to SVAlarms.
        /// </summary>
        [HttpPost("EnableLoLo")]
        public void EnableLoLo([FromBody] AlarmModel model)
        {
            SVAlarms.EnableLoLo(model.Tag, model.Limit);
        }
        [HttpPost("EnableLoLo1")]
        public void EnableLoLo1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableLoLo(model.Tag, model.Limit, model.Message, model.Priority);
        }

        [HttpPost("EnableLo")]
        public void EnableLo([FromBody] AlarmModel model)
        {
            SVAlarms.EnableLo(model.Tag, model.Limit);
        }
        [HttpPost("EnableLo1")]
        public void EnableLo1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableLo(model.Tag, model.Limit, model.Message, model.Priority);
        }

        [HttpPost("EnableHiHi")]
        public void EnableHiHi([FromBody] AlarmModel model)
        {
            SVAlarms.EnableHiHi(model.Tag, model.Limit);
        }
        [HttpPost("EnableHiHi1")]
        public void EnableHiHi1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableHiHi(model.Tag, model.Limit, model.Message, model.Priority);
        }

        [HttpPost("EnableHi")]
        public void EnableHi([FromBody] AlarmModel model)
        {
            SVAlarms.EnableHi(model.Tag, model.Limit);
        }
        [HttpPost("EnableHi1")]
        public void EnableHi1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableHi(model.Tag, model.Limit, model.Message, model.Priority);
        }

        [HttpPost("DisableLoLo")]
        public void DisableLoLo([FromBody] AlarmModel model)
        {
            SVAlarms.DisableLoLo(model.Tag);
        }
        [HttpPost("DisableLo")]
        public void DisableLo([FromBody] AlarmModel model)
        {
            SVAlarms.DisableLo(model.Tag);
        }

        [HttpPost("DisableHiHi")]
        public void DisableHiHi([FromBody] AlarmModel model)
        {
            SVAlarms.DisableHiHi(model.Tag);
        }
        [HttpPost("DisableHi")]
        public void DisableHi([FromBody] AlarmModel model)
        {
            SVAlarms.DisableHi(model.Tag);
        }

        /// <summary>
        /// For Deviation, WatchDog and Freeze the suffix runs the other way: the unsuffixed route
        /// forwards Message and Priority and the 1 route omits them, so the suffix alone does not
        /// tell a client which fields are read.
        /// </summary>
        [HttpPost("EnableDeviation")]
        public void EnableDeviation([FromBody] AlarmModel model)
        {
            SVAlarms.EnableDeviation(model.Tag, model.Variance, model.TimeToLevelUp, model.Message, model.Priority);
        }
        [HttpPost("EnableDeviation1")]
        public void EnableDeviation1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableDeviation(model.Tag, model.Variance, model.TimeToLevelUp);
        }
        [HttpPost("DisableDeviation")]
        public void DisableDeviation([FromBody] AlarmModel model)
        {
            SVAlarms.DisableDeviation(model.Tag);
        }

        [HttpPost("EnableWatchDog")]
        public void EnableWatchDog([FromBody] AlarmModel model)
        {
            SVAlarms.EnableWatchDog(model.Tag, model.Time, model.Message, model.Priority);
        }
        [HttpPost("EnableWatchDog1")]
        public void EnableWatchDog1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableWatchDog(model.Tag, model.Time);
        }
        [HttpPost("DisableWatchDog")]
        public void DisableWatchDog([FromBody] AlarmModel model)
        {
            SVAlarms.DisableWatchDog(model.Tag);
        }

        [HttpPost("EnableFreeze")]
        public void EnableFreeze([FromBody] AlarmModel model)
        {
            SVAlarms.EnableFreeze(model.Tag, model.Deadband, model.Time, model.Message, model.Priority);
        }
        [HttpPost("EnableFreeze1")]
        public void EnableFreeze1([FromBody] AlarmModel model)
        {
            SVAlarms.EnableFreeze(model.Tag, model.Deadband, model.Time);
        }
        [HttpPost("DisableFreeze")]
        public void DisableFreeze([FromBody] AlarmModel model)
        {
            SVAlarms.DisableFreeze(model.Tag);
        }


        /// <summary>
        /// JsonHelper turns the list into JSON text and the action returns that string, so the body
        /// is the text as JsonHelper produced it rather than a list serialized by the framework;
        /// the Number actions below return a plain int instead.
        /// </summary>
        [HttpPost("GetAllAlarmedTags")]
        public string GetAllAlarmedTags()
        {
            List<string> result = SVAlarms.GetAllAlarmedTags();
            return JsonHelper.ConvertToJsonString(result);
        }
        [HttpPost("GetAllAlarmedTags1")]
        public string GetAllAlarmedTags1([FromBody] TagAlarmModel model)
        {
            // The filtered overloads share one shape: StartDate goes through ConvertToDateTime,
            // and Types and State are passed alongside it to the matching SVAlarms overload.
            List<string> result = SVAlarms.GetAllAlarmedTags(model.StartDate.ConvertToDateTime(), model.Types, model.State);
            return JsonHelper.ConvertToJsonString(result);
        }
        [HttpPost("GetAllAcknowledgedTags")]
        public string GetAllAcknowledgedTags()
        {
            List<string> result = SVAlarms.GetAllAcknowledgedTags();
            return JsonHelper.ConvertToJsonString(result);
        }
        [HttpPost("GetAllAcknowledgedTags1")]
        public string GetAllAcknowledgedTags1([FromBody] TagAlarmModel model)
        {
            List<string> result = SVAlarms.GetAllAcknowledgedTags(model.StartDate.ConvertToDateTime(), model.Types, model.State);
            return JsonHelper.ConvertToJsonString(result);
        }
        [HttpPost("GetAllNormalizedTags")]
        public string GetAllNormalizedTags()
        {
            List<string> result = SVAlarms.GetAllNormalizedTags();
            return JsonHelper.ConvertToJsonString(result);
        }
        [HttpPost("GetAllNormalizedTags1")]
        public string GetAllNormalizedTags1([FromBody] TagAlarmModel model)
        {
            List<string> result = SVAlarms.GetAllNormalizedTags(model.StartDate.ConvertToDateTime(), model.Types, model.State);
            return JsonHelper.ConvertToJsonString(result);
        }
        [HttpPost("GetAlarmedTagsNumber")]
        public int GetAlarmedTagsNumber()
        {
            return SVAlarms.GetAlarmedTagsNumber();
        }
        [HttpPost("GetAlarmedTagsNumber1")]
        public int GetAlarmedTagsNumber1([FromBody] TagAlarmModel model)
        {
            return SVAlarms.GetAlarmedTagsNumber(model.StartDate.ConvertToDateTime(), model.Types, model.State);
        }
        [HttpPost("GetAcknowledgedTagsNumber")]
        public int GetAcknowledgedTagsNumber()
        {
            return SVAlarms.GetAcknowledgedTagsNumber();
        }
        [HttpPost("GetAcknowledgedTagsNumber1")]
        public int GetAcknowledgedTagsNumber1([FromBody] TagAlarmModel model)
        {
            return SVAlarms.GetAcknowledgedTagsNumber(model.StartDate.ConvertToDateTime(), model.Types, model.State);
        }
        [HttpPost("GetNormalizedTagsNumber")]
        public int GetNormalizedTagsNumber()
        {
            return SVAlarms.GetNormalizedTagsNumber();
        }
        [HttpPost("GetNormalizedTagsNumber1")]
        public int GetNormalizedTagsNumber1([FromBody] TagAlarmModel model)
        {
            return SVAlarms.GetNormalizedTagsNumber(model.StartDate.ConvertToDateTime(), model.Types, model.State);
        }
        /// <summary>
        /// Takes AlarmStatusModel, which carries a single Type for the tag rather than the Types
        /// field used by the filtered queries.
        /// </summary>
        [HttpPost("GetTagAlarmStatus")]
        public string GetTagAlarmStatus([FromBody] AlarmStatusModel model)
        {
            return SVAlarms.GetTagAlarmStatus(model.TagName, model.Type);
        }
        [HttpPost("GetTagAlarmsByState")]
        public List<string> GetTagAlarmsByState([FromBody] TagAlarmModel model)
        {
            return SVAlarms.GetTagAlarmsByState(model.TagName, model.State);
        }
        /// <summary>
        /// Acknowledges alarms on the one tag in TagName, passing the model's Types through
        /// unchanged.
        /// </summary>
        [HttpPost("Ack")]
        public void Ack([FromBody] TagAlarmModel model)
        {
            SVAlarms.Ack(model.TagName, model.Types);
        }

        /// <summary>
        /// These runtime actions return the bool from SVAlarms as the response body, so a caller
        /// learns the outcome from that value, not from the HTTP status.
        /// </summary>
        [HttpPost("Create")]
        public bool Create([FromBody] AlarmsRTManipulationModel model)
        {
            return SVAlarms.Create(model.AlarmName, model.ConnectionItem);
        }
        [HttpPost("Delete")]
        public bool Delete([FromBody] AlarmsRTManipulationModel model)
        {
            return SVAlarms.Delete(model.AlarmName);
        }
        [HttpPost("UpdateTags")]
        public bool UpdateTags([FromBody] AlarmsRTManipulationModel model)
        {
            // NeverDelete and DaysToKeep travel in the same call as the tag list, so one request
            // sets them together with TagsToUpdate.
            return SVAlarms.UpdateTags(model.AlarmName, model.TagsToUpdate, model.NeverDelete, model.DaysToKeep);
        }
        [HttpPost("RemoveTags")]
        public bool RemoveTags([FromBody] AlarmsRTManipulationModel model)
        {
            return SVAlarms.RemoveTags(model.AlarmName, model.TagsToRemove);
        }
        [HttpPost("GetAlarmHistoryTagsList")]
        public List<string> GetAlarmHistoryTagsList([FromBody] AlarmsRTManipulationModel model)
        {
            return SVAlarms.GetAlarmHistoryTagsList(model.AlarmName);
        }
        [HttpPost("GetAlarmHistoryHeader")]
        public List<string> GetAlarmHistoryHeader([FromBody] AlarmsRTManipulationModel model)
        {
            return SVAlarms.GetAlarmHistoryHeader(model.AlarmName);
        }
        [HttpPost("GetAlarmHistoryTagProperties")]
        public List<string> GetAlarmHistoryTagProperties([FromBody] AlarmsRTManipulationModel model)
        {
            return SVAlarms.GetAlarmHistoryTagProperties(model.AlarmName, model.TagName);
        }
        [HttpPost("SetAlarmHistoryHeader")]
        public void SetAlarmHistoryHeader([FromBody] AlarmsRTManipulationModel model)
        {
            // Sends ConnectionItem, the same field Create takes, as the header argument.
            SVAlarms.SetAlarmHistoryHeader(model.AlarmName, model.ConnectionItem);
        }

        [HttpPost("ExportAlarmsToCsv")]
        public bool ExportAlarmsToCsv([FromBody] AlarmExportModel model)
        {
            // When tryParseDate yields null, the fallbacks below widen the range instead of
            // rejecting the request.
            DateTime? TstartDateTime = SVHistory.tryParseDate(model.Start);
            DateTime? TendDateTime = SVHistory.tryParseDate(model.End);
            // Example: Start missing and End parsed gives a range from the hard-coded start value
            // up to End; both missing gives that start up to the current local server time, since
            // DateTime.Now is local.
            DateTime startDateTime = TstartDateTime.HasValue ? TstartDateTime.Value : new DateTime(1970, 1, 1);
            DateTime endDateTime = TendDateTime.HasValue ? TendDateTime.Value : DateTime.Now;
            // The trailing false is a fixed argument on every call; only the bool from SVAlarms
            // reaches the client, and no CSV text is returned.
            return SVAlarms.ExportAlarmsToCsv(model.FilePath, model.Tags, model.Groups, model.AlarmTypes, model.Priorities, startDateTime, endDateTime, false);
        }
        [HttpPost("GetAlarmsToCsv")]
        public string GetAlarmsToCsv([FromBody] AlarmExportModel model)
        {
            DateTime? TstartDateTime = SVHistory.tryParseDate(model.Start);
            DateTime? TendDateTime = SVHistory.tryParseDate(model.End);
            DateTime startDateTime = TstartDateTime.HasValue ? TstartDateTime.Value : new DateTime(1970, 1, 1);
            DateTime endDateTime = TendDateTime.HasValue ? TendDateTime.Value : DateTime.Now;

            // Uses the same filters and date fallbacks as ExportAlarmsToCsv, but the items come
            // back to this action, which formats them itself.
            AlarmHistItem[] items = SVAlarms.GetAlarmsToCsv(model.FilePath, model.Tags, model.Groups, model.AlarmTypes, model.Priorities, startDateTime, endDateTime);
            // Null and an empty array both return an empty string, not an empty JSON array, so a
            // caller must read a blank body as no rows.
            if(items == null)
                return "";
            if (items.Length == 0)
                return "";

            // The separator comes from project settings, so the header and every row are joined
            // with the same one.
            string csvFieldSeparator = ProjectSettingsHandler.ExportSeparator;

            JsonArray arr = new JsonArray();

            // Example: if the separator were ";" and the headers were A and B, the first array
            // element would be "A;B".
            string header = string.Join(csvFieldSeparator, Constants.CsvAlarmsHeaders);
                        
            arr.Add(header);
            
            for (int i = 0; i < items.Length; i++)
            {
                AlarmHistItem alarmitem = items[i];
                // ConvertToCsvLineFields is called with null, and string.Join writes each field
                // through ToString, turning a null field into an empty piece, so each row keeps
                // one piece per field.
                object[] values = alarmitem.ConvertToCsvLineFields(null);
                arr.Add(string.Join(csvFieldSeparator, values));
            }
            
            // Returns the JSON text of an array of strings: the header first, then one element per
            // item in the order SVAlarms returned them.
            return arr.ToString();
        }
    }
}
