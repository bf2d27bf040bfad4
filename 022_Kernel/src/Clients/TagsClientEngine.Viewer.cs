namespace Kernel.Clients;

using System;
using Grpc.Core;
using GrpcProto.Protos;
using ServiceCommonTypes.Tags;
using Logger = Kernel.Helpers.Logger;

// Forms of the tags client calls that ViewerTagManager makes and no piece declares.
public partial class TagsClientEngine
{
    /// <summary>
    /// Sets one tag property on the server; the value travels as text, as ChangeTagProperty's
    /// dictionary form sends its values. Does nothing when disconnected.
    /// </summary>
    public void ChangeTagProperty(string propertyName, object value)
    {
        try
        {
            if (IsDisconnected())
            {
                return;
            }

            _clientGrpc.ChangeTagProperty(new ChangeTagPropertyRequest()
            {
                PropertyName = propertyName,
                Value = value != null ? value.ToString() : ""
            },
            deadline: DateTime.UtcNow.AddMilliseconds(60000));
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.ChangeTagProperty");
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Asks for each item's tag property as AddPropertyToSubscribe(name, index) does; with
    /// syncSubscription the pending properties are sent once, after the last item.
    /// </summary>
    public void AddPropertyToSubscribe(ChangedItemWithTypeServer[] items, bool syncSubscription = false)
    {
        foreach (ChangedItemWithTypeServer item in items)
        {
            if (!string.IsNullOrEmpty(item.Key))
                AddPropertyToSubscribe(item.Key, item.PropertyIndex, false);
        }

        if (syncSubscription)
            SendPendingProperties();
    }
}
