// Stand-in for LibUA's Client.Call and its request and result types: the Call service, which runs methods of
// objects on the server with their input arguments and gives back their output arguments.
using LibUA.Core;

namespace LibUA
{
    public partial class Client
    {
        /// <summary>
        /// OPC UA's CallMethodResult also holds a status code and a diagnostic info for each input
        /// argument. This stub reads both and drops them, keeping only the method's status and its
        /// output arguments.
        /// </summary>
        public StatusCode Call(CallMethodRequest[] requests, out CallMethodResult[] results)
        {
            results = null;
            Encoder e = Begin(RequestCode.CallRequest);
            e.Array(requests, r =>
            {
                e.NodeId(r.ObjectId);
                e.NodeId(r.MethodId);
                e.Array(r.InputArguments ?? new object[0], e.Variant);
            });
            Decoder d = Call("MSG", e, RequestCode.CallResponse, out StatusCode status);
            if (d == null)
                return status;
            results = d.Array(() =>
            {
                StatusCode result = (StatusCode)d.UInt32();
                d.Array(d.UInt32);
                d.DiagnosticInfos();
                return new CallMethodResult(result, d.Array(d.Variant));
            });
            return StatusCode.Good;
        }
    }
}

namespace LibUA.Core
{
    public class CallMethodRequest
    {
        public CallMethodRequest(NodeId objectId, NodeId methodId, object[] inputArguments)
        {
            ObjectId = objectId;
            MethodId = methodId;
            InputArguments = inputArguments;
        }

        public NodeId ObjectId { get; }

        public NodeId MethodId { get; }

        public object[] InputArguments { get; }
    }

    public class CallMethodResult
    {
        public CallMethodResult(StatusCode statusCode, object[] outputArguments)
        {
            StatusCode = statusCode;
            OutputArguments = outputArguments;
        }

        public StatusCode StatusCode { get; }

        public object[] OutputArguments { get; }
    }
}
