/*
 * Holds a versioned list of device descriptions. A new instance has version 1 and an empty list.
 */
using System;
using System.Collections.Generic;

namespace RALVAVIK.Lib.Devices.B12
{
    public class Cls_devicesDBF
    {
        public int Version { get; set; }
        public List<Cls_deviceInfo> DeviceInfo_list { get; set; }
        public Cls_devicesDBF()
        {
            Version = 1;
            DeviceInfo_list = new List<Cls_deviceInfo>();
        }
    }

}
