/*
 * Defines fixed port numbers for the suite's servers. Only the gRPC server port can be changed at
 * runtime, through a static property whose backing field starts at 9002.
 */
namespace ConfigSuite.Configuration
{
    public abstract class SmartViewPorts
    {
        #region Members
        
        public const int OpcUaServerPort = 9001;

        public const int WebPort = 9003;

        public const int RemoteToolsPort = 9004;
        
        static int grpcServerPort = 9002;

        #endregion

        #region Properties

        public static int GrpcServerPort {
            get {
                return grpcServerPort;
            }
            set {
                grpcServerPort = value;
            }
        }
        #endregion
    }
}
