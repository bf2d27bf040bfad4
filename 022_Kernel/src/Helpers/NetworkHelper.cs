/*
 * Resolves this machine's IPv4 address as a string. LocalIPAddress takes the first IPv4 entry from
 * a DNS lookup of the machine name. If DNS throws a SocketException, it scans the network
 * interfaces instead, and it returns an empty string on any other failure. GetRedundancyLocalIp
 * checks the configured Server1 and then Server2 against the IPv4 list from GetLocalIpAddresses,
 * and falls back to LocalIPAddress when neither is local.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ConfigSuite.ProjectSettings;

namespace Kernel.Helpers;

public abstract class NetworkHelper
{
    /// <summary>
    /// Gets the local IP address.
    /// </summary>
    public static string LocalIPAddress
    {
        get
        {
            try
            {
                // LocalMachineName runs its own DNS lookup, so a failure there is also handled by
                // the catch blocks below.
                IPAddress[] addresses = Dns.GetHostEntry(LocalMachineName).AddressList;
                IPAddress localIPv4Address = null;
                for (int i = 0; i < addresses.Length; i++)
                {
                    IPAddress address = addresses[i];
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        localIPv4Address = address;
                        break;
                    }
                }
                // With no IPv4 entry, localIPv4Address is still null, so this call throws and the
                // final catch returns an empty string.
                return localIPv4Address.ToString();
            }
            catch (SocketException)
            {
                // Interfaces are scanned in the order returned, and the first unicast IPv4 address
                // found wins. If there is none, the result is an empty string.
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                string localIPv4 = string.Empty;
                for (int i = 0; i < interfaces.Length; i++)
                {
                    foreach (UnicastIPAddressInformation ip in interfaces[i].GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            localIPv4 = ip.Address.ToString();
                            return localIPv4;
                        }
                    }
                }
                return localIPv4;
            }
            catch
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Obtiene las direcciones IP del equipo local.
    /// </summary>
    /// <returns>El listado de IPs del equipo local</returns>
    public static List<string> GetLocalIpAddresses()
    {
        var addressList = new List<string>();
        // Any exception is swallowed, so callers get the addresses collected so far, possibly an
        // empty list, never an exception.
        try
        {
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    addressList.Add(ip.ToString());
                }
            }
        }
        catch {}
        return addressList;
    }

    /// <summary>
    /// Obtiene la dirección IP del servidor en el que se encuentra el servicio.
    /// </summary>
    public static string GetRedundancyLocalIp()
    {
        List<string> localIps = GetLocalIpAddresses();
        // Server1 is tested first, so if both configured servers are local addresses, Server1 is
        // returned.
        if (localIps.Contains(ProjectSettingsHandler.Server1))
        {
            return ProjectSettingsHandler.Server1;
        }
        else if (localIps.Contains(ProjectSettingsHandler.Server2))
        {
            return ProjectSettingsHandler.Server2;
        }
        else
        {
            // This value can be an empty string when every lookup in LocalIPAddress fails.
            return LocalIPAddress;
        }
    }

    /// <summary>
    /// Gets the name of the local machine.
    /// </summary>
    public static string LocalMachineName => Dns.GetHostEntry(Dns.GetHostName()).HostName;
}
