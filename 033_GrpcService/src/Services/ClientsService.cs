/*
 * Exposes a gRPC service that lists connected viewers, disconnects a viewer by IP or id, and
 * streams commands raised by the runtime to a subscriber identified by id. Runtime commands come
 * through an event handler registered once with ClientsHelper, which stores the latest command per
 * id in a static dictionary. Each open stream polls its id's entry every 500 ms, sends any command
 * other than NONE, and resets the entry. A second static map records which stream call owns each
 * id, and both maps are guarded by locking on _commandsFromRuntime.
 */
using Grpc.Core;
using GrpcProto.Protos;
using Kernel;
using Kernel.Helpers;
using Kernel.ProjectInfo;

namespace GrpcService.Services
{
    public class ClientsService : Clients.ClientsBase
    {
        private readonly ILogger<HelpersService> _logger;


        /// <summary>
        /// Static so the handler is registered once, however many service instances are
        /// constructed.
        /// </summary>
        private static bool _isRegisteredExecuteCommand = false;

        /// <summary>
        /// Holds one pending command per subscribed id; a second command arriving before the next
        /// poll overwrites the first.
        /// </summary>
        private static Dictionary<string, RuntimeCommandsEnum> _commandsFromRuntime = new Dictionary<string, RuntimeCommandsEnum>();

        /// <summary>
        /// Maps each id to the token of the stream call that last subscribed it, so cleanup can
        /// tell a stale call from the current one.
        /// </summary>
        private static Dictionary<string, object> _streamOwners = new Dictionary<string, object>();


        public ClientsService(ILogger<HelpersService> logger)
        {
            if (_logger == null)
            {
                _logger = logger;

                if (_isRegisteredExecuteCommand == false)
                {
                    ClientsHelper.RegisterExecuteCommandEvent(ClientsService_ExecuteCommand);

                    _isRegisteredExecuteCommand = true;
                }
            }
        }


        public override Task<GetConnectedViewersReply> GetConnectedViewers(GetConnectedViewersRequest request, ServerCallContext context)
        {
            var viewersInfo = LicenseInfo.GetConnectedViewers(request.Formatted);

            return Task.FromResult(new GetConnectedViewersReply()
            {
                Viewers = { viewersInfo }
            });
        }

        public override Task<DisconnectViewerByIpReply> DisconnectViewerByIp(DisconnectViewerByIpRequest request, ServerCallContext context)
        {
            ClientsHelper.DisconnectViewerByIp(request.Ip);

            return Task.FromResult(new DisconnectViewerByIpReply());
        }

        public override Task<DisconnectViewerByIdReply> DisconnectViewerById(DisconnectViewerByIdRequest request, ServerCallContext context)
        {
            ClientsHelper.DisconnectViewerById(request.Id);

            return Task.FromResult(new DisconnectViewerByIdReply());
        }

        public override async Task CheckCommandsFromRuntimeStream(CheckCommandsFromRuntimeStreamRequest request, IServerStreamWriter<CheckCommandsFromRuntimeStreamReply> responseStream, ServerCallContext context)
        {
            string id = request.Id;
            // Fresh token that identifies this call in _streamOwners.
            object owner = new object();

            try
            {
                RuntimeCommandsEnum command;
                CancellationToken cancellationToken = context.CancellationToken;

                if (_commandsFromRuntime == null)
                    _commandsFromRuntime = new Dictionary<string, RuntimeCommandsEnum>();

                lock (_commandsFromRuntime)
                {
                    // A resubscribe with an existing id clears any pending command and takes
                    // ownership from the earlier stream.
                    if (_commandsFromRuntime.ContainsKey(id))
                        _commandsFromRuntime[id] = RuntimeCommandsEnum.NONE;
                    else
                        _commandsFromRuntime.Add(id, RuntimeCommandsEnum.NONE);

                    _streamOwners[id] = owner;
                }

                while (!cancellationToken.IsCancellationRequested)
                {
                    command = RuntimeCommandsEnum.NONE;

                    // If the lock is busy, this pass sees NONE and the entry is checked again
                    // after the next wait.
                    if (System.Threading.Monitor.TryEnter(_commandsFromRuntime))
                    {
                        try
                        {
                            _commandsFromRuntime.TryGetValue(id, out command);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(_commandsFromRuntime);
                        }
                    }

                    if (command != RuntimeCommandsEnum.NONE)
                    {
                        lock (_commandsFromRuntime)
                        {
                            // The entry is reset before writing, so each stored command is sent
                            // once.
                            _commandsFromRuntime[id] = RuntimeCommandsEnum.NONE;
                        }

                        await responseStream.WriteAsync(new CheckCommandsFromRuntimeStreamReply()
                        {
                            Command = (int)command
                        });
                    }

                    Thread.Sleep(500);
                }
            }
            catch
            {
            }
            finally
            {
                lock (_commandsFromRuntime)
                {
                    // Entries are removed only if this call still owns the id. If stream A
                    // subscribes "x" and stream B then subscribes "x", A's ending finds B's token
                    // and leaves the entry for B.
                    if (_streamOwners.TryGetValue(id, out object current) && current == owner)
                    {
                        _commandsFromRuntime.Remove(id);
                        _streamOwners.Remove(id);
                    }
                }
            }
        }

        private void ClientsService_ExecuteCommand(RuntimeCommandsEnum command, string id)
        {
            lock (_commandsFromRuntime)
            {
                // Commands for ids with no open stream are dropped.
                if (_commandsFromRuntime.ContainsKey(id))
                    _commandsFromRuntime[id] = command;
            }
        }
    }
}
