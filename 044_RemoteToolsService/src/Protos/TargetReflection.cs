/*
 * Builds, once per process, the protobuf file descriptor for the service's request and reply
 * messages and exposes it through the static Descriptor property. The static constructor joins
 * base64 chunks, decodes them to bytes, and passes them to FileDescriptor.FromGeneratedCode with a
 * table that links each CLR message type to its parser and property names.
 */
namespace RemoteToolsService.Protos
{
    public abstract class TargetReflection
    {

        #region Descriptor
        /// <summary>
        /// Assigned only in the static constructor and never changed afterwards.
        /// </summary>
        private static Google.Protobuf.Reflection.FileDescriptor descriptor;

        /// <summary>
        /// C# runs the static constructor before any static member is read, so this getter returns
        /// the built descriptor; if construction threw, access raises TypeInitializationException
        /// instead.
        /// </summary>
        public static Google.Protobuf.Reflection.FileDescriptor Descriptor
        {
            get
            {
                return descriptor;
            }
        }

        static TargetReflection()
        {
            // The chunks are concatenated before decoding, so their order matters; an invalid
            // chunk makes FromBase64String throw FormatException during type initialization.
            byte[] descriptorData = System.Convert.FromBase64String(
                    string.Concat(
                  "ChNQcm90b3MvdGFyZ2V0LnByb3RvEgZ0YXJnZXQiMQoOQ29ubmVjdFJlcXVl",
      "c3QSDAoEdXNlchgBIAEoCRIRCglwYXNzc3dvcmQYAiABKAkiEgoQSXNSdW5u",
      "aW5nUmVxdWVzdCIuCg5JbnN0YWxsUmVxdWVzdBIcChRpbmNsdWRlUHJlcmVx",
      "dWlzaXRlcxgBIAEoCCIQCg5HZXRMb2dzUmVxdWVzdCJbCgxDb25uZWN0UmVw",
      "bHkSDgoGc3RhdHVzGAEgASgIEg0KBWVycm9yGAIgASgJEhQKDHBsYXRmb3Jt",
      "SW5mbxgDIAEoCRIWCg5yZW1vdGVWZXJ0c2lvbhgEIAEoCSIgCg5Jc1J1bm5p",
      "bmdSZXBseRIOCgZzdGF0dXMYASABKAgiHgoMSW5zdGFsbFJlcGx5Eg4KBnN0",
      "YXR1cxgBIAEoBSJ5CgxHZXRMb2dzUmVwbHkSDgoGc3RhdHVzGAEgASgFEiwK",
      "BGxvZ3MYAiADKAsyHi50YXJnZXQuR2V0TG9nc1JlcGx5LkxvZ3NFbnRyeRor",
      "CglMb2dzRW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgMOgI4ATLy",
      "AQoGVGFyZ2V0EjcKB0Nvbm5lY3QSFi50YXJnZXQuQ29ubmVjdFJlcXVlc3Qa",
      "FC50YXJnZXQuQ29ubmVjdFJlcGx5Ej0KCUlzUnVubmluZxIYLnRhcmdldC5J",
      "c1J1bm5pbmdSZXF1ZXN0GhYudGFyZ2V0LklzUnVubmluZ1JlcGx5EjcKB0lu",
      "c3RhbGwSFi50YXJnZXQuSW5zdGFsbFJlcXVlc3QaFC50YXJnZXQuSW5zdGFs",
      "bFJlcGx5EjcKB0dldExvZ3MSFi50YXJnZXQuR2V0TG9nc1JlcXVlc3QaFC50",
      "YXJnZXQuR2V0TG9nc1JlcGx5QhyqAhlSZW1vdGVUb29sc1NlcnZpY2UuUHJv",
      "dG9zYgZwcm90bzM="));

            // The empty dependency array means the descriptor imports no other files.
            descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
                new Google.Protobuf.Reflection.FileDescriptor[] {},
                new Google.Protobuf.Reflection.GeneratedClrTypeInfo(null, null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
                    new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(ConnectRequest), RemoteToolsService.Protos.ConnectRequest.Parser, new[]{ "User", "Passsword" }, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(IsRunningRequest), RemoteToolsService.Protos.IsRunningRequest.Parser, null, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(InstallRequest), RemoteToolsService.Protos.InstallRequest.Parser, new[]{ "IncludePrerequisites" }, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(GetLogsRequest), RemoteToolsService.Protos.GetLogsRequest.Parser, null, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(ConnectReply), RemoteToolsService.Protos.ConnectReply.Parser, new[]{ "Status", "Error", "PlatformInfo", "RemoteVertsion" }, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(IsRunningReply), RemoteToolsService.Protos.IsRunningReply.Parser, new[]{ "Status" }, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(InstallReply), RemoteToolsService.Protos.InstallReply.Parser, new[]{ "Status" }, null, null, null, null)
                  , new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(GetLogsReply), RemoteToolsService.Protos.GetLogsReply.Parser, new[]{ "Status", "Logs" }, null, null, null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] { null, })
                }));
        }

        #endregion
    }
}
