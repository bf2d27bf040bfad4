/*
 * Sends queued message-add requests to the service strictly in ascending Id order, starting at Id
 * 0, while the engine is active. An item whose Id is not the next expected one goes back to the
 * tail of the queue. On success the item's task completes and the expected Id advances.
 */
using System.Collections.Concurrent;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using GrpcProto.Protos;
using Kernel.AppClient;
using Kernel.Data;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using ServiceCommonTypes;

namespace Kernel.Clients;

public partial class TagsClientEngine : AbstractEngine
{
    private async void Const_CallQueue()
    {
        int cnt = 0;

        while (Active)
        {
            try
            {
                Const_WhyNotUsed_ServiceAdditionQueueItem item;
                bool res = _addQueueQue.TryDequeue(out item);

                // Example: the queue holds Id 1 then Id 0 and cnt is 0. Id 1 is re-enqueued behind
                // Id 0, which is sent next, then Id 1.
                if(res == false || item.additem.Id != cnt) //  <== not in same order
                {
                    if(res == true)
                    {
                        // put back
                        _addQueueQue.Enqueue(item);
                    }

                    await Task.Delay(10);
                    continue;
                };

                try
                {
                    Client.MessageQueueAdd(item.additem);
                }
                catch
                {
                    // put back so the same Id is sent again
                    _addQueueQue.Enqueue(item);
                    throw;
                }
                
                // The flag is set before SetResult, so code awaiting the task already sees
                // success.
                item.wasSuccessful = true;
                item.task.SetResult(item);

                ++cnt;
            }
            catch (Exception e)
            {
                // After a failed send the item is put back and cnt stays, so it is retried.
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Kernel, "Const_CallQueue exception:" + e.Message);
                await Task.Delay(10);
            }
        }
    }  
}
