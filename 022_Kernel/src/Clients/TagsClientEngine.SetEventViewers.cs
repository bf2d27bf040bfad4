/*
 * Client-side gRPC calls to a tags server: checking a manager's validity, connection and
 * redundancy status, viewer count, pings, viewer removal, and forwarding synchronous tag events.
 * SetEvent turns a tag property or tag key into one ChangedItem, converts it to protobuf form and
 * sends it through the shared client m_TagsServer. IsConnected and GetRedundantStatus instead open
 * a fresh channel for each call. Every call carries a 60000 ms deadline, and each method turns
 * exceptions into false or 0, logging most of them as Critical.
 */
using System;
using Grpc.Core.Interceptors;
using GrpcProto.Protos;
using static GrpcProto.Protos.Tags;
using ConfigSuite;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Security;
using ServiceCommonTypes.Tags;
using Logger = Kernel.Helpers.Logger;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Asks the server whether the named manager is valid. Returns false without a call when
        /// IsTagsServerNull is true, and also when the call throws. The exception is logged as
        /// Critical.
        /// </summary>
        public bool IsManagerValid(String managerName)
        {
            bool res = false;
            try
            {
                if (!IsTagsServerNull)
                {
                    IsManagerValidRequest req = new IsManagerValidRequest();
                    req.ManagerName = managerName;
                    // The call blocks for up to 60 seconds; when the deadline passes, the
                    // resulting exception reaches the catch below and yields false.
                    res = m_TagsServer.IsManagerValid(req, deadline: DateTime.UtcNow.AddMilliseconds(60000)).IsValid;
                }
                else
                {
                    res = false;
                }
            }
            catch (Exception exc)
            {
                res = false;
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, exc, "TagsClientEngine.IsMAnagerValid");
            }
            return res;
        }

        /// <summary>
        /// SetEvent looks up this name in s_pausedEngines, so changing it changes which pause
        /// entries apply to this engine.
        /// </summary>
        public override String EngineName
        {
            get
            {
                return "AppClient";
            }
        }

        /// <summary>
        /// Only synchronous tag events are sent to the server, and only while this engine is not
        /// paused. Non-tag events, asynchronous tag events and events arriving during a pause go to
        /// base.SetEvent. A true result means the event was sent or deliberately skipped.
        /// </summary>
        public override bool SetEvent(IEvent ev)
        {
            // Creates the shared lock object on first use, before any branch below can return.
            if (PermissionHandler.ServerUpdateLocker == null)
                PermissionHandler.ServerUpdateLocker = new object();

            ITagEvent tagEv = ev as ITagEvent;
            if (tagEv == null)
            {
                return base.SetEvent(ev);
            }
            else if (tagEv.TagEventType == TagEventType.Asynchronous)
            {
                return base.SetEvent(ev);
            }
            else if (s_ePause != EnginePauseState.Running && s_pausedEngines.Contains(EngineName))
            {
                return base.SetEvent(ev);
            }

            try
            {
                if (IsTagsServerNull)
                    return false;

                // Events raised by this engine itself are acknowledged with true without being
                // sent again.
                if (ev.From != null)
                {
                    if (ev.From.Engine == this)
                    {
                        return true;
                    }
                }

                ev.Clear();

                // A single change is built, stamped with this viewer's Id.
                ChangedItem[] changedItems = new ChangedItem[1];
                changedItems[0] = new ChangedItem();
                changedItems[0].ViewerId = ViewerTagManager.Id;

                ITagProperty tp = null;
                String vecName = "";

                if (ev.Info is ITagProperty)
                {
                    tp = (ITagProperty)ev.Info;
                    // For an ITag, the key is the second slash-separated segment of its name,
                    // upper-cased: "A/vec1/p" becomes "VEC1". A name without a slash throws, and
                    // the catch then returns false.
                    if (tp.Tag is ITag)
                        vecName = ((ITag)tp.Tag).Name.ValueString.Split('/')[1].ToUpper();
                    else if (tp.Tag is DynamicVector)
                        vecName = TagManager.GetVectorFullName((DynamicVector)tp.Tag).ToUpper();
                    else
                        vecName = "";

                    changedItems[0].PropertyIndex = tp.Index;
                }
                else if (ev.Info is TagKey)
                {
                    // Unlike the property branch, the key keeps k.Name's casing. Only the lookup
                    // string is upper-cased.
                    TagKey k = (TagKey)ev.Info;
                    vecName = k.Name;
                    // Keys that ViewerTagManager reports as viewer tags are never sent, and the
                    // method still returns true.
                    if (Tag.ViewerTagManager.IsViewerTag(vecName))
                        return true;

                    tp = Tag.ViewerTagManager.GetTagProperty(k.ToString().ToUpper(), false);
                    changedItems[0].PropertyIndex = k.PropertyIndex;
                }

                // When Info is neither a property nor a key, the item is sent with an empty key,
                // and PropertyIndex and Value are never set.
                changedItems[0].Key = vecName;

                if (tp != null)
                {
                    // DateTime values are formatted with the historics format and the invariant
                    // culture, so the text does not vary with the machine's culture.
                    if (tp.Type == EnumTagType.DateTime)
                    {
                        changedItems[0].Value = tp.ValueDateTime.ToString(ProjectSettings.ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                        changedItems[0].Value = tp.Value;
                }

                // IsTagsServerNull is checked again because the state can change while the item is
                // being built. If it is true, nothing is sent, yet the method still returns true.
                if (!IsTagsServerNull)
                {
                    // Each item is converted to its protobuf form, since the request carries only
                    // ChangedItemProto.
                    ChangedItemProto[] changedItemsProto = new ChangedItemProto[changedItems.Length];
                    for (int i = 0; i < changedItems.Length; i++)
                    {
                        changedItemsProto[i] = ProtobufConverter.CovertToChangedItemProto(changedItems[i]);
                    }
                    m_TagsServer.SetTags(new SetTagsRequest() { Items = { changedItemsProto } }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                }

                return true;
            }
            catch (Exception exc)
            {
                // A disposed object ends the call quietly: nothing is logged, but false is still
                // returned.
                if (!(exc is ObjectDisposedException))
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, exc, "TagsClientEngine.SetEvent(TagEventType.Synchronous)");
                return false;
            }
        }

        public bool IsConnected(String id)
        {
            try
            {
                // When _restartingServers is set, the method reports true without contacting the server.
                if (_restartingServers)
                    return true;

                // This uses a new channel from GrpcCertificateHelper rather than the shared client
                // m_TagsServer. Any failure reads as not connected.
                TagsClient clientup = new TagsClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                // The server's answer for the given id is returned directly. A timeout or a
                // channel error reads as false.
                return clientup.IsConnected(new IsConnectedRequest() { Id = id }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).IsConnected;
            }
            catch
            {
                return false;
            }
        }

        public int GetRedundantStatus()
        {
            try
            {
                // When _restartingServers is set, or when the call fails, the result is 0. A 0 therefore
                // does not tell those cases apart from a real status of 0.
                if (_restartingServers)
                    return 0;

                // Like IsConnected, this opens its own channel instead of using m_TagsServer.
                TagsClient clientup = new TagsClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                return clientup.GetRedundantStatus(new GetRedundantStatusRequest(), deadline: DateTime.UtcNow.AddMilliseconds(60000)).Status;
            }
            catch
            {
                return 0;
            }
        }        

        public bool CheckNumberOfViewers()
        {
            try
            {
                // No IsTagsServerNull check comes first here. Any exception is logged and yields
                // false, which cannot be told apart from a server answer of false.
                return m_TagsServer.CheckNumberOfViewers(new CheckNumberOfViewersRequest(), deadline: DateTime.UtcNow.AddMilliseconds(60000)).NumberOfViewersOk;
            }
            catch (Exception exc)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, exc, "TagsClientEngine.CheckNumberOfViewers");
                return false;
            }
        }

        public bool ViewPing(String id, string ip)
        {
            try
            {
                // Both the viewer id and its ip are sent. A failed ping is logged and reported as
                // false, just like a server answer of false.
                return m_TagsServer.ViewPing(new ViewPingRequest() { Id = id, Ip = ip }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).PingOk;
            }
            catch (Exception exc)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, exc, "TagsClientEngine.ViewPing");                
                return false;
            }
        }

        public bool RemoveViewer(String id)
        {
            try
            {
                // As with the other viewer calls, an exception is logged and read as a failed
                // removal.
                return m_TagsServer.RemoveViewer(new RemoveViewerRequest() { Id = id }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).RemoveViewerOk;
            }
            catch (Exception exc)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, exc, "TagsClientEngine.RemoveViewer");
                return false;
            }

        }
    }
}
