/*
 * Handles tag communication for the engine: a periodic task step, an event step, and a set of
 * connected gRPC calls to the tag service. ProcessEvents moves events from the received queue into
 * the cached list, holding each collection's lock only briefly, and then hands off to
 * ProcessCachedEvents. Each connected call returns early when IsDisconnected reports no
 * connection. Each call also sets a 60-second deadline and returns a fallback value (nothing, -1,
 * null or emptyMTVfields) instead of throwing. GetMTVRowConfiguration is the only paged call: it
 * repeats its request, advancing LastIndex, until it has collected TotalRows rows.
 */
namespace Kernel.Clients;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using ProtoBuf;
using Kernel.Engine;
using Kernel.Clients;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using Logger = Kernel.Helpers.Logger;



/// <summary>
/// An engine dedicated to the processing of tag communications.
/// </summary>
public partial class TagsClientEngine : AbstractEngine
{
    /// <summary>
    /// Engine specific implementation for processing pending tasks.
    /// </summary>
    public override void ProcessTasks()
    {
        try
        {
            // While _processPendingProperties is set, the whole step is skipped, so neither
            // RunServers nor SendPendingProperties runs in that cycle.
            if (_processPendingProperties)
            {
                return;
            }

            RunServers();
            SendPendingProperties();
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so the next call to ProcessTasks runs
            // normally.
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.ProcessTasks");
        }
    }

    /// <summary>
    /// Engine specific implementation for processing pending events.
    /// </summary>
    public override void ProcessEvents()
    {
        bool processingLockTaken = false;

        #region If a pause request is submitted, ignore the processing of events

        // The step is skipped only when a pause is active and this engine's name is among the
        // paused engines. Received events stay queued until the pause ends.
        if (s_ePause != EnginePauseState.Running && s_pausedEngines.Contains(EngineName))
        {
            return;
        }
        #endregion

        #region Moves the received events to the cached events.
        while (_receivedEvents.Count > 0)
        {
            try
            {
                IEvent? e = null;

                try
                {
                    processingLockTaken = false;
                    // The received list is locked only long enough to take its first node, so
                    // threads adding events are blocked only briefly.
                    Monitor.Enter(_receivedEvents, ref processingLockTaken);

                    e = _receivedEvents.First.Value;
                    _receivedEvents.RemoveFirst();
                }
                finally
                {
                    if (processingLockTaken)
                    {
                        Monitor.Exit(_receivedEvents);
                    }
                }

                if (e is null)
                {
                    continue;
                }

                e.Clear();

                // Events whose source engine is this instance are dropped, so the engine never
                // re-handles events it raised itself.
                if (e.From is not null && e.From.Engine == this)
                {
                    continue;
                }

                // The lock is entered and exited on the same captured reference, so Exit always
                // matches the object that Enter locked.
                List<IEvent> cachedEvents = _cachedEvents;

                try
                {
                    processingLockTaken = false;

                    Monitor.Enter(cachedEvents, ref processingLockTaken);
                    _cachedEvents.Add(e);
                }
                finally
                {
                    if (processingLockTaken)
                    {
                        Monitor.Exit(cachedEvents);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged against this engine's name, and the loop goes on with the
                // next queued event.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(ex, EngineName));
            }
        }
        #endregion

        // Cached events are processed on every call that is not paused, even when no new events
        // arrived.
        ProcessCachedEvents();
    }

    #region Connected Methods

    public void ChangeTagProperty(Dictionary<string, object?> properties)
    {
        try
        {
            if (IsDisconnected())
            {
                return;
            }
            // The deadline is 60000 ms, which is 60 seconds from the current UTC time.
            _clientGrpc.ChangeTagPropertyEx(new ChangeTagPropertyExRequest()
            {
                Properties = { Kernel.Helpers.ProtobufConverter.ConvertToMapField(properties) }
            },
            deadline: DateTime.UtcNow.AddMilliseconds(60000),
            cancellationToken: default);
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
        {
            // Only a timeout is logged. Every other exception is swallowed by the empty catch, so
            // the caller gets no sign of failure.
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.ChangeTagPropertie");
        }
        catch (Exception) { }
    }

  
    /// <summary>
    /// Returns the Index from the service's reply. A disconnection, a timeout or any other
    /// exception all give -1.
    /// </summary>
    public int AddTagToDynamicVector(string vectorName, Dictionary<string, object?>? properties = null, bool canPauseUnpause = true, bool canSaveManager = true)
    {
        try
        {
            if (IsDisconnected())
            {
                return -1;
            }

            return _clientGrpc.AddTagToDynamicVector(new AddTagToDynamicVectorRequest()
            {
                VectorName = vectorName,
                Properties = { Kernel.Helpers.ProtobufConverter.ConvertToMapField(properties) },
                CanPauseUnpause = canPauseUnpause,
                CanSaveManager = canSaveManager
            },
            deadline: DateTime.UtcNow.AddMilliseconds(60000),
            cancellationToken: default).Index;
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.AddTagToDynamicVector");
            return -1;
        }
        catch (Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Manager or UDTSet
    /// </summary>
    public void RemoveManager(string name, bool udt)
    {
        try
        {
            if (IsDisconnected())
            {
                return;
            }

            // Unlike the calls above, every exception here is logged, not only timeouts.
            _clientGrpc.RemoveManager(new RemoveManagerRequest()
            {
                Name = name,
                Udt = udt
            },
            deadline: DateTime.UtcNow.AddMilliseconds(60000),
            cancellationToken: default);
        }
        catch (Exception ex)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RemoveManager");
        }
    }

    public MultiTagViewerRowConfig[]? GetMTVRowConfiguration(string dataSource, string[] columnsPaths)
    {
        if (IsDisconnected())
        {
            return null;
        }

        try
        {
            // The first request asks from LastIndex 0. If the reply converts to null, the method
            // returns null with no rows.
            var readConfig = _clientGrpc.GetMTVRowConfiguration(new GetMTVRowConfigurationRequest
            {
                DataSource = dataSource,
                ColumnsPaths = { columnsPaths },
                LastIndex = 0
            },
           deadline: DateTime.UtcNow.AddMilliseconds(60000),
           cancellationToken: default
           ).Config.ConvertMultiTagViewerConfig();

            if (readConfig is null)
            {
                return null;
            }

            // The first page becomes the accumulator that later pages are merged into.
            MultiTagViewerConfig config = readConfig;

            // Example: if TotalRows is 250 and each page holds 100 rows, the requests start at
            // LastIndex 0, then 100, then 200. The loop stops once 250 rows are collected.
            while (config.RowsConfig.Length < config.TotalRows)
            {
                var part = _clientGrpc.GetMTVRowConfiguration(new GetMTVRowConfigurationRequest
                {
                    DataSource = dataSource,
                    ColumnsPaths = { columnsPaths },
                    LastIndex = config.LastIndex
                },
                deadline: DateTime.UtcNow.AddMilliseconds(60000),
                cancellationToken: default
                ).Config.ConvertMultiTagViewerConfig();

                if (part is null)
                {
                    // If a later page converts to null, the rows collected so far are returned
                    // rather than null.
                    break;
                }

                readConfig = part;
                config.RowsConfig = config.RowsConfig.Add(readConfig.RowsConfig);
                // Setting LastIndex from the latest page makes the next request continue where
                // that page ended.
                config.LastIndex = readConfig.LastIndex;
            }

            // Only the row array is returned; TotalRows and LastIndex are discarded.
            return config.RowsConfig;
        }
        catch (Exception ex)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.GetMTVRowConfiguration");
        }

        return null;

    }
    

    public string[] GetMTVColumnsFields(string dataSource, string[] columnsPaths)
    {
        try
        {
            if (IsDisconnected())
            {
                // When disconnected or on error, the same emptyMTVfields instance is returned, not
                // a new array.
                return emptyMTVfields;
            }

            return _clientGrpc.GetMTVColumnsFields(new GetMTVColumnsFieldsRequest()
            {
                DataSource = dataSource,
                ColumnsPaths = {columnsPaths}
            }, 
            deadline: DateTime.UtcNow.AddMilliseconds(60000), 
            cancellationToken: default).MtvColumns.ToArray();
        }
        catch (Exception ex)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.MTVColumnFields");
        }
        return emptyMTVfields;
    }

    #endregion
}
