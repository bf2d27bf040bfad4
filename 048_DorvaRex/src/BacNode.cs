/*
 * Pairs one BACnet address with a device id and returns that address only to lookups that match
 * the id and, if an address text is given, match it too.
 */
using System.IO.BACnet;

namespace DorvaRex
{
    public class BacNode
    {
        private BacnetAddress _address;
        private uint _device_id;
        private string _device_info;
        private static BacNode instance;

        public BacNode(BacnetAddress adr, uint device_id)
        {
            _address = adr;
            _device_id = device_id;
            // The address text and device id are joined here once, so that getAdd can match an
            // address text against this combined string.
            _device_info = adr.ToString() + "-" + device_id.ToString();
        }

        public BacnetAddress getAdd(string ip, uint device_id)
        {
            if(device_id != _device_id)
                return null;

            if(string.IsNullOrEmpty(ip))
                return _address;

            // The check is a substring test on the combined text, so any part of the address text
            // is enough to match.
            if(_device_info.Contains(ip))
                return _address;

            return null;
        }
    }
}
