// Stand-in for NModbus (ModbusFactory, IModbusMaster, IModbusTransport, SlaveException): a Modbus
// TCP master that frames real requests (MBAP header + PDU) on a TcpClient. Only the members the
// drivers call are here.
using System.Net.Sockets;

namespace NModbus
{
    /// <summary>
    /// Creates Modbus masters.
    /// </summary>
    public class ModbusFactory
    {
        /// <summary>
        /// A Modbus TCP master talking over the given connected client.
        /// </summary>
        public IModbusMaster CreateMaster(TcpClient client)
        {
            return new ModbusIpMaster(new ModbusIpTransport(client));
        }
    }
}
