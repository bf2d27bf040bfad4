namespace Kernel.Helpers
{
    // Commands the runtime sends to a connected viewer (ClientsHelper.FireCommand); the gRPC
    // clients service streams them to the viewer as their int value.
    public enum RuntimeCommandsEnum
    {
        NONE = 0,
        Disconnect = 1
    }

    public delegate void ExecuteCommand(RuntimeCommandsEnum command, string param);
}
