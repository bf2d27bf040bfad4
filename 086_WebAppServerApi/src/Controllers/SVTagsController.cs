/*
 * Exposes tag operations over HTTP: every action is a POST that reads a JSON body into a model,
 * passes selected fields to the static SVTags library (or, for group membership lookup, to
 * TagsGroupUtil) and returns its result. The controller keeps no state, so calls can arrive in any
 * order, and each one sees only what earlier calls left in the library. Values that arrive as raw
 * JSON are first converted by JsonHelper.GetValue, and filter results are turned back into a JSON
 * string by JsonHelper. Two removal actions notify connected clients before they change the tag.
 */
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using WebAppServerApi.Models;
using WebAppServerApi.Helpers;
using Kernel.Tag;
using TagsGroupEditor.Util;
using GrpcService.Services;
using ServiceCommonTypes.Tags;
using System;
using System.Text.Json.Nodes;
using Kernel;
using System.Windows.Media.Media3D;
using System.Diagnostics.Eventing.Reader;
using System.Windows;
using System.Windows.Documents;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;

namespace WebAppServerApi.Controllers
{
    /// <summary>
    /// [controller] resolves to SVTags, so an action is reached at a path such as POST
    /// /SVTags/AddDynamicTag, and ApiController makes a body that fails model validation return 400
    /// before the action runs.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class SVTagsController : ControllerBase
    {
        [HttpPost("AddDynamicTag")]
        public int AddDynamicTag([FromBody] DynamicTagModel model)
        {
            // Both boolean arguments are fixed to true here, so callers cannot change them, and
            // the int from the library is returned unchanged.
            return ZentaDex.Libs.SVTags.AddDynamicTag(model.TagName, true, true);
        }

        [HttpPost("AddDynamicTag1")]
        public int AddDynamicTag1([FromBody] DynamicTagModel model)
        {
            // propValue is dynamic, so the AddDynamicTag overload is picked at run time from the
            // actual type that JsonHelper produced, not from a declared type.
            dynamic propValue = JsonHelper.GetValue(model.Value);
            return ZentaDex.Libs.SVTags.AddDynamicTag(model.TagName, model.Property, propValue);
        }

        [HttpPost("AddDynamicTag2")]
        public int AddDynamicTag2([FromBody] DynamicTagModel model)
        {
            // PropKeys and PropValues are parallel arrays, and entry i of each forms one property.
            // The loop runs to PropKeys.Length, so a shorter PropValues throws
            // IndexOutOfRangeException, extra values are ignored, and a repeated key makes
            // Dictionary.Add throw ArgumentException before the library is called. For example,
            // keys ["Min","Max"] with values [0,100] become {Min:0, Max:100}.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            dynamic propValue;

            for (int i = 0; i < model.PropKeys.Length; i++)
            {
                propValue = JsonHelper.GetValue(model.PropValues[i]);
                properties.Add(model.PropKeys[i], propValue);
            }

            return ZentaDex.Libs.SVTags.AddDynamicTag(model.TagName, properties, true, true);
        }

        [HttpPost("ClearDynamicTag")]
        public void ClearDynamicTag([FromBody] DynamicTagModel model)
        {
            // Clients are told about the tag before it is cleared, so the notification goes out
            // even if the clear that follows throws.
            TagsService.SendActionInfoToClients(new string[] { model.TagName }, ActionType.POINT_ACTION_TYPE);
            ZentaDex.Libs.SVTags.ClearDynamicTag(model.TagName);
        }

        [HttpPost("RemoveDynamicTag1")]
        public void RemoveDynamicTag1([FromBody] DynamicTagModel model)
        {
            // Uses the same notify-then-act order as ClearDynamicTag, and Index is passed to the
            // library without any range check here.
            TagsService.SendActionInfoToClients(new string[] { model.TagName }, ActionType.POINT_ACTION_TYPE);
            ZentaDex.Libs.SVTags.RemoveDynamicTag(model.TagName, model.Index);
        }

        [HttpPost("DynamicLength")]
        public int DynamicLength([FromBody] DynamicTagModel model)
        {
            return ZentaDex.Libs.SVTags.DynamicLength(model.TagName);
        }

        [HttpPost("ChangeTagProperty")]
        public void ChangeTagProperty([FromBody] DynamicTagModel model)
        {
            dynamic propValue = JsonHelper.GetValue(model.Value);
            // The converted value is wrapped in a ScriptVar, and only PropertyName and this
            // wrapper reach the library, so the model's TagName plays no part in this action.
            ScriptVar tagProperty = new();
            tagProperty.ScriptVarValue = propValue;
            ZentaDex.Libs.SVTags.ChangeTagProperty(model.PropertyName, tagProperty);
        }

        [HttpPost("CopyDataTypes")]
        public void CopyDataTypes([FromBody] SVTagCopyModel model)
        {
            ZentaDex.Libs.SVTags.CopyDataTypes(model.TagToCopy, model.TagToPaste, model.CopyAllProperties);
        }

        [HttpPost("ChangeTagPropertyUserFunction1")]
        public void ChangeTagPropertyUserFunction1([FromBody] DynamicTagModel model)
        {
            // Builds the property map the same way as AddDynamicTag2, with the same length and
            // duplicate-key rules, but passes it on without any tag name.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            dynamic propValue;

            for (int i = 0; i < model.PropKeys.Length; i++)
            {
                propValue = JsonHelper.GetValue(model.PropValues[i]);
                properties.Add(model.PropKeys[i], propValue);
            }

            ZentaDex.Libs.SVTags.ChangeTagPropertyUserFunction(properties);
        }

        [HttpPost("GetValue")]
        public string GetValue([FromBody] SVTagModel model)
        {
            // The result is turned into text with ToString, so a null result throws
            // NullReferenceException instead of returning an empty body.
            return ZentaDex.Libs.SVTags.GetValue(model.TagName).ToString();
        }

        [HttpPost("Filter")]
        public string Filter([FromBody] SVTagModel model)
        {
            // Each request filters on one property only: PropKey maps to a copy of the PropValues
            // array, and Satisfies is passed along unchanged.
            Dictionary<string, List<string>> filterProperties = new Dictionary<string, List<string>>();
            filterProperties.Add(model.PropKey, new List<string>(model.PropValues));

            string[] tagNames = ZentaDex.Libs.SVTags.Filter(filterProperties, model.Satisfies).ToArray();

            // The names are serialized to JSON text, for example ["T1","T2"], and returned as a
            // single string, not as a structured array.
            return JsonHelper.ConvertToJsonString(tagNames);
        }

        [HttpPost("Filter1")]
        public string Filter1([FromBody] SVTagModel model)
        {
            Dictionary<string, List<string>> filterProperties = new Dictionary<string, List<string>>();
            filterProperties.Add(model.PropKey, new List<string>(model.PropValues));

            // Same as Filter, but TagName is passed as the first argument to the overload that
            // takes a tag name.
            string[] tagNames = ZentaDex.Libs.SVTags.Filter(model.TagName, filterProperties, model.Satisfies).ToArray();

            return JsonHelper.ConvertToJsonString(tagNames);
        }

        [HttpPost("Filter3")]
        public string Filter3([FromBody] SVTagModel model)
        {
            Dictionary<string, List<string>> filterProperties = new Dictionary<string, List<string>>();
            filterProperties.Add(model.PropKey, new List<string>(model.PropValues));

            // Adds ExcludeMembers but no tag name. Filter2 below takes both, so the route numbers
            // do not follow the number of arguments.
            string[] tagNames = ZentaDex.Libs.SVTags.Filter(filterProperties, model.Satisfies, model.ExcludeMembers).ToArray();

            return JsonHelper.ConvertToJsonString(tagNames);
        }

        [HttpPost("Filter2")]
        public string Filter2([FromBody] SVTagModel model)
        {
            Dictionary<string, List<string>> filterProperties = new Dictionary<string, List<string>>();
            filterProperties.Add(model.PropKey, new List<string>(model.PropValues));

            // Combines the TagName of Filter1 with the ExcludeMembers of Filter3, and builds its
            // single-property map the same way.
            string[] tagNames = ZentaDex.Libs.SVTags.Filter(model.TagName, filterProperties, model.Satisfies, model.ExcludeMembers).ToArray();

            return JsonHelper.ConvertToJsonString(tagNames);
        }

        [HttpPost("StartTagSimulation")]
        public void StartTagSimulation([FromBody] SVTagModel model)
        {
            ZentaDex.Libs.SVTags.StartTagSimulation(model.TagName);
        }

        [HttpPost("StopTagSimulation")]
        public void StopTagSimulation([FromBody] SVTagModel model)
        {
            ZentaDex.Libs.SVTags.StopTagSimulation(model.TagName);
        }

        [HttpPost("RemoveTagCommunication")]
        public void RemoveTagCommunication([FromBody] SVTagModel model)
        {
            ZentaDex.Libs.SVTags.RemoveTagCommunication(model.TagName);
        }
        
        [HttpPost("Create")]
        public bool Create([FromBody] ManipulateRuntimeModel model)
        {
            return ZentaDex.Libs.SVTags.Create(model.DocName);
        }

        [HttpPost("CreateTag")]
        public bool CreateTag([FromBody] ManipulateRuntimeModel model)
        {
            return ZentaDex.Libs.SVTags.CreateTag(model.DocName, model.TagName, model.Type);
        }

        [HttpPost("CreateDynamicTag")]
        public bool CreateDynamicTag([FromBody] ManipulateRuntimeModel model)
        {
            return ZentaDex.Libs.SVTags.CreateDynamicTag(model.DocName, model.TagName, model.Type);
        }

        [HttpPost("CreateArray")]
        public bool CreateArray([FromBody] ManipulateRuntimeModel model)
        {
            // Dim1, Dim2 and Dim3 are passed as given, and no dimension is checked in this
            // controller.
            return ZentaDex.Libs.SVTags.CreateArray(model.DocName, model.TagName, model.Type, model.Dim1, model.Dim2, model.Dim3);
        }

        [HttpPost("DeleteTag")]
        public bool DeleteTag([FromBody] ManipulateRuntimeModel model)
        {
            // Only TagName is used, and the model's DocName is ignored for deletion.
            return ZentaDex.Libs.SVTags.DeleteTag( model.TagName);
        }

        [HttpPost("GetCommunicationInfo")]
        public List<string> GetCommunicationInfo([FromBody] SVTagModel model)
        {
            return ZentaDex.Libs.SVTags.GetCommunicationInfo(model.TagName);
        }

        [HttpPost("GetSimulationInfo")]
        public List<string> GetSimulationInfo([FromBody] SVTagModel model)
        {
            return ZentaDex.Libs.SVTags.GetSimulationInfo(model.TagName);
        }

        [HttpPost("GetAlarmInfo")]
        public List<string> GetAlarmInfo([FromBody] SVTagModel model)
        {
            return ZentaDex.Libs.SVTags.GetAlarmInfo(model.TagName);
        }

        [HttpPost("GetHistoryInfo")]
        public List<string> GetHistoryInfo([FromBody] SVTagDocumentModel model)
        {
            // Binds an SVTagDocumentModel, but only its TagName reaches the library, as in the two
            // trigger and alarm-history actions below.
            return ZentaDex.Libs.SVTags.GetHistoryInfo(model.TagName);
        }

        [HttpPost("GetTriggersInfo")]
        public List<string> GetTriggersInfo([FromBody] SVTagDocumentModel model)
        {
            return ZentaDex.Libs.SVTags.GetTriggersInfo(model.TagName);
        }

        [HttpPost("GetAlarmHistoryInfo")]
        public List<string> GetAlarmHistoryInfo([FromBody] SVTagDocumentModel model)
        {
            return ZentaDex.Libs.SVTags.GetAlarmHistoryInfo(model.TagName);
        }

        [HttpPost("GetListOfTags")]
        public List<string> GetListOfTags([FromBody] ManipulateRuntimeModel model)
        {
            return ZentaDex.Libs.SVTags.GetListOfTags(model.DocName);
        }

        [HttpPost("CreateTagsGroup")]
        public bool CreateTagsGroup([FromBody] TagsGroupModel model)
        {
            return ZentaDex.Libs.SVTags.CreateTagsGroup(model.GroupName);
        }

        [HttpPost("DeleteTagsGroup")]
        public bool DeleteTagsGroup([FromBody] TagsGroupModel model)
        {
            return ZentaDex.Libs.SVTags.DeleteTagsGroup(model.GroupName);
        }

        [HttpPost("AddTagsToGroup")]
        public bool AddTagsToGroup([FromBody] TagsGroupModel model)
        {
            // TagsName is copied into a new list, and a null TagsName makes ToList throw
            // ArgumentNullException before the library is called.
            return ZentaDex.Libs.SVTags.AddTagsToGroup(model.GroupName, model.TagsName.ToList());
        }

        [HttpPost("RemoveTagsFromGroup")]
        public bool RemoveTagsFromGroup([FromBody] TagsGroupModel model)
        {
            return ZentaDex.Libs.SVTags.RemoveTagsFromGroup(model.GroupName, model.TagsName.ToList());
        }

        [HttpPost("GetTagsFromGroup")]
        public List<string> GetTagsFromGroup([FromBody] TagsGroupModel model)
        {
            // Unlike the other group actions, this one goes through TagsGroupUtil, with its
            // boolean argument fixed to true.
            return TagsGroupUtil.GetTagsFromGroup(model.GroupName, true);
        }

        [HttpPost("GetAlarmConfig")]
        public List<string> GetAlarmConfig([FromBody] AlarmDocModel model)
        {
            return ZentaDex.Libs.SVTags.GetAlarmConfig(model.DocName);
        }

        [HttpPost("SetAlarmConfig")]
        public bool SetAlarmConfig([FromBody] AlarmDocModel model)
        {
            return ZentaDex.Libs.SVTags.SetAlarmConfig(model.DocName, model.SaveType, model.ConnItem);
        }

        [HttpPost("GetSaveHist")]
        public List<string> GetSaveHist([FromBody] SaveHistModel model)
        {
            return ZentaDex.Libs.SVTags.GetSaveHist(model.TagName);
        }

        [HttpPost("SetSaveHist")]
        public bool SetSaveHist([FromBody] SaveHistModel model)
        {
            return ZentaDex.Libs.SVTags.SetSaveHist(model.TagName, model.SaveAlarmHist, model.DaysToKeep);
        }

        [HttpPost("GetNotificationInfo")]
        public Dictionary<string, string> GetNotificationInfo([FromBody] TagGroupNotificationModel model)
        {
            // Returns the settings of a single alias as string pairs, while GetNotificationsInfo
            // below calls the overload without an alias and gets a list of such dictionaries.
            return ZentaDex.Libs.SVTags.GetNotificationInfo(model.TagGroup, model.NotificationAlias);
        }

        [HttpPost("GetNotificationsInfo")]
        public List<Dictionary<string, string>> GetNotificationsInfo([FromBody] TagGroupNotificationModel model)
        {
            return ZentaDex.Libs.SVTags.GetNotificationInfo(model.TagGroup);
        }

        [HttpPost("CreateNotification")]
        public int CreateNotification([FromBody] TagGroupNotificationPropertyModel model)
        {
            // Properties are passed through as bound from the body, with no conversion through
            // JsonHelper.
            return ZentaDex.Libs.SVTags.CreateNotification(model.TagGroup, model.NotificationAlias, model.Properties);
        }

        [HttpPost("DeleteNotification")]
        public int DeleteNotification([FromBody] TagGroupNotificationPropertyModel model)
        {
            return ZentaDex.Libs.SVTags.DeleteNotification(model.TagGroup, model.NotificationAlias);
        }

        [HttpPost("GetBit")]
        public bool GetBit([FromBody] ManipulateBitsModel model)
        {
            // Reads the bit at BitPosition of Operand, and any range rule for the position lies
            // with the library.
            return ZentaDex.Libs.SVTags.GetBit(model.Operand, model.BitPosition);
        }

        [HttpPost("SetBit")]
        public int SetBit([FromBody] ManipulateBitsModel model)
        {
            // Passes the operand, the bit value and the position in that order, and returns the
            // library's int as is, without storing anything in the controller.
            return ZentaDex.Libs.SVTags.SetBit(model.Operand, model.BitValue, model.BitPosition);
        }
    }
}
