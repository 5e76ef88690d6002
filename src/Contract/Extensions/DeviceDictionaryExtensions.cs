using System.Collections.Generic;
using System.Linq;

namespace BrimerelFisher.Xcalibur.Service.Contract.Extensions
{
    public static class DeviceDictionaryExtensions
    {
        /// <summary>
        /// The device names of a dictionary from device description to device name.
        /// </summary>
        public static List<string> ToDeviceNames(this Dictionary<string, string> devices)
        {
            return devices.Values.ToList();
        }
    }
}
