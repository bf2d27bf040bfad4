/*
 * Client-side calls to the master listener over gRPC for tag values, history files, project state
 * and redundancy. Most public methods build one request message, call it through Client, and copy
 * the reply into plain .NET values such as dictionaries, arrays or strings. Exceptions never leave
 * these calls; callers get a fallback result such as false, an empty collection, an empty string
 * or an empty array. Every catch except the one in ProcessTagValues also sets the shared
 * _masterClient to null. A static event keeps its handler list in a static field and updates it
 * without locks.
 */
namespace Kernel.AppClient;

using Google.Protobuf;
using GrpcProto.Protos;
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite;


public partial class MasterListenerClientHelper
{
    /// <summary>
    /// Sends tagValues in batches of at most 100 outer entries, one ProcessTagValues call per
    /// batch. For example, 250 entries go out as calls of 100, 100 and then 50. An empty input
    /// sends nothing.
    /// </summary>
    public void ProcessTagValues(Dictionary<string, Dictionary<string, string>> tagValues)
    {
        try
        {
            int chunkSize = 100;
            int total = tagValues.Count;

            Dictionary<string, Dictionary<string, string>> chunk =
                new Dictionary<string, Dictionary<string, string>>();

            foreach (KeyValuePair<string, Dictionary<string, string>> item in tagValues)
            {
                // A batch that reached 100 was already sent on the previous pass, so a fresh
                // dictionary is started before the next entry goes in. A full batch is never added
                // to twice.
                if (chunk.Count == chunkSize)
                    chunk = new Dictionary<string, Dictionary<string, string>>();

                chunk.Add(item.Key, item.Value);

                if (chunk.Count == chunkSize)
                {
                    var req = new ProcessTagValuesRequest
                    {
                        TagValues =
                        {
                            ConvertFromDictDictToMapField(chunk)
                        }
                    };

                    Client.ProcessTagValues(req);
                }
            }

            // This sends the leftover partial batch. When the count is an exact multiple of 100,
            // such as 200, the last batch was sent inside the loop and the chunk is still full
            // here, so nothing is sent twice.
            if (chunk.Count > 0 && chunk.Count < chunkSize)
            {
                var req = new ProcessTagValuesRequest
                {
                    TagValues =
                    {
                        ConvertFromDictDictToMapField(chunk)
                    }
                };

                Client.ProcessTagValues(req);
            }
        }
        catch (Exception ex)
        {
            // Batches sent before the failure stay sent. Unlike the other calls in this class,
            // this path leaves _masterClient as it is.
            return;
        }
    }


    /// <summary>
    /// Turns each outer key into a ListKvpStringString holding one KvpStringString per inner pair,
    /// in the inner dictionary's enumeration order.
    /// </summary>
    private Google.Protobuf.Collections.MapField<string, ListKvpStringString>
    ConvertFromDictDictToMapField(Dictionary<string, Dictionary<string, string>> source)
    {
        var map = new Google.Protobuf.Collections.MapField<string, ListKvpStringString>();

        foreach (var tagEntry in source)
        {
            ListKvpStringString list = new ListKvpStringString();

            foreach (var subEntry in tagEntry.Value)
            {
                KvpStringString kv = new KvpStringString();
                kv.Key = subEntry.Key;
                kv.Value = subEntry.Value;
                list.List.Add(kv);
            }

            // Keys come from a Dictionary, so they are unique and MapField.Add cannot hit a
            // duplicate key here.
            map.Add(tagEntry.Key, list);
        }

        return map;
    }



    public bool UploadHistoryFile(string projectName, string fileName, byte[] fileContent)
    {
        bool uploaded = false;

        try
        {
            // A null payload returns false without contacting the server and without touching
            // _masterClient.
            if (fileContent == null)
                return false;

            // ByteString.CopyFrom copies the array, so changes the caller makes to fileContent
            // afterwards do not alter the request.
            var req = new UploadHistoryFileRequest
            {
                ProjectName = projectName,
                FileName = fileName,
                FileContent = ByteString.CopyFrom(fileContent)
            };

            uploaded = Client.UploadHistoryFile(req).HasUploaded;
        }
        catch
        {
            // Any failure, whether from the transport or from the reply, drops _masterClient and
            // reports the upload as not done.
            _masterClient = null;
            uploaded = false;
        }

        return uploaded;
    }

    public Dictionary<string, long> GetHistoryFilesNames(string projectName)
    {
        Dictionary<string, long> res = new Dictionary<string, long>();

        try
        {
            var req = new GetHistoryFilesNamesRequest
            {
                ProjectName = projectName
            };

            var grpcRes = Client.GetHistoryFilesNames(req);
            // The reply's map is copied into an independent Dictionary. On failure, the empty
            // dictionary created above is returned instead.
            res = new Dictionary<string, long>(grpcRes.HistoryFilesNames);
        }
        catch
        {
            _masterClient = null;
        }

        return res;
    }

    public ProprietaryInfo GetProprietaryFilesInfo()
    {
        ProprietaryInfo inf = null;

        // The result is created before the call, so callers always get a ProprietaryInfo object.
        // When the call fails, its three dictionaries are left as the constructor set them.
        inf = new ProprietaryInfo();

        try
        {
            var req = new GetProprietaryFilesInfoRequest();

            GetProprietaryFilesInfoReply rep = Client.GetProprietaryFilesInfo(req);

            inf.Alarms = rep.AlarmsItems == null ? new Dictionary<string, long>() : new Dictionary<string, long>(rep.AlarmsItems);
            inf.Events = rep.EventsItems == null ? new Dictionary<string, long>() : new Dictionary<string, long>(rep.EventsItems);
            inf.Histories = rep.HistoryItems == null ? new Dictionary<string, long>() : new Dictionary<string, long>(rep.HistoryItems);
        }
        catch
        {
            _masterClient = null;
        }

        return inf;
    }

    public object[] GetRunningProjectInfo()
    {
        object[] ret = null;

        try
        {
            var req = new GetRunningProjectInfoRequest();
            var rep = Client.GetRunningProjectInfo(req);

            // Callers read this array by position: 0 IsAppRedundant, 1 ProjectName, 2 ServerIP1, 3
            // ServerIP2, 4 Port, 5 OtherServerStatus.
            ret = new object[] { rep.IsAppRedundant, rep.ProjectName, rep.ServerIP1, rep.ServerIP2, rep.Port, rep.OtherServerStatus };
        }
        catch
        {
            // A failure returns a zero-length array rather than null, so callers must check Length
            // before indexing.
            ret = new object[] { };

            _masterClient = null;
        }

        return ret;
    }

    public string GetRunningProjectName()
    {
        string prName = null;

        try
        {
            GetRunningProjectNameRequest req = new GetRunningProjectNameRequest();
            GetRunningProjectNameReply reply = Client.GetRunningProjectName(req);
            prName = reply.ProjectName;
        }
        catch
        {
            _masterClient = null;
            // A failure yields an empty string instead of null. GetLastProject follows the same
            // pattern.
            prName = "";
        }

        return prName;
    }

    public bool SaveProject(byte[] buffer)
    {
        try
        {
            if (buffer != null)
            {
                SaveProjectRequest req = new SaveProjectRequest();
                req.ProjectBytes = Google.Protobuf.ByteString.CopyFrom(buffer);
                Client.SaveProject(req);
                // Success means only that the call returned without throwing; the reply is not
                // inspected.
                return true;
            }

            return false;
        }
        catch 
        {
            _masterClient = null;

            return false;
        }
    }

    public void SetProjectName(string projectName)
    {
        try
        {
            SetProjectNameRequest req = new SetProjectNameRequest();
            req.ProjectName = projectName;
            Client.SetProjectName(req);
        }
        catch
        {
            _masterClient = null;
        }
    }

    public void LoadProject()
    {
        try
        {
            LoadProjectRequest req = new LoadProjectRequest();
            Client.LoadProject(req);
        }
        catch
        {
            _masterClient = null;
        }
    }

    public string GetLastProject()
    {
        string projName = null;

        try
        {
            GetLastProjectRequest req = new GetLastProjectRequest();
            GetLastProjectReply reply = Client.GetLastProject(req);
            projName = reply.ProjectName;
        }
        catch
        {
            _masterClient = null;
            projName = "";
        }

        return projName;
    }

    public void SetProjectsPath(string projectsPath)
    {
        try
        {
            SetProjectsPathRequest req = new SetProjectsPathRequest();
            req.ProjectsPath = projectsPath;
            Client.SetProjectsPath(req);
        }
        catch
        {
            _masterClient = null;
        }
    }

    public void DownloadRedundancyProject()
    {
        try
        {
           DownloadRedudancyProjectRequest req = new DownloadRedudancyProjectRequest();
           Client.DownloadRedudancyProject(req);
        }
        catch
        {
            _masterClient = null;
        }
    }

    public void RequestRedundancyProject()
    {
        try
        {
           RequestRedundancyProjectRequest req = new RequestRedundancyProjectRequest();
           Client.RequestRedundancyProject(req);
        }
        catch
        {
            _masterClient = null;
        }
    }

// Events
    public static event OnProcessHistItemRedundancyHandler OnProcessHistItemRedundancyEvent
    {
        add
        {
            OnProcessHistItemRedundancyHandler saveCopy;
            OnProcessHistItemRedundancyHandler newvalue;
            OnProcessHistItemRedundancyHandler curvalue;

            // Lock-free add: take a snapshot of the handler list, combine the new handler into it,
            // and publish the result only if the field still equals the snapshot. If another
            // thread changed it in between, CompareExchange returns a different value and the loop
            // retries with the newer list.
            do
            {
                saveCopy = _onProcessHistItemRedundancyEvent;
                newvalue = (OnProcessHistItemRedundancyHandler)System.Delegate.Combine(saveCopy, value);
                curvalue = System.Threading.Interlocked.CompareExchange(ref _onProcessHistItemRedundancyEvent, newvalue, saveCopy);
            } while (curvalue != saveCopy);
        }
        remove
        {
            OnProcessHistItemRedundancyHandler saveCopy;
            OnProcessHistItemRedundancyHandler newvalue;
            OnProcessHistItemRedundancyHandler curvalue;

            do
            {
                saveCopy = _onProcessHistItemRedundancyEvent;
                // Removing a handler that is not subscribed returns the same list, so the exchange
                // still succeeds. Removing the last handler leaves the field null.
                newvalue = (OnProcessHistItemRedundancyHandler)System.Delegate.Remove(saveCopy, value);
                curvalue = System.Threading.Interlocked.CompareExchange(ref _onProcessHistItemRedundancyEvent, newvalue, saveCopy);
            } while (curvalue != saveCopy);
        }
    }
}
