/*
 * Declares the enable/disable device status and the I_device contract. A device has an ID, a
 * generic and specific type, and an owning I_network. It supplies its polling frames, handles
 * replies to its frames and reports diagnostics over a range.
 */
using RALVAVIK.Lib.Comm;
using System;
using System.Collections.Generic;

namespace RALVAVIK.Lib.Devices
{
    public enum Device_status
    {
        enable,
        disable
    }
    public interface I_device
    {
        TJ_products.G_type GenericType { get;  }
        TJ_products.S_types SpecificType { get;  }
        Device_status DeviceStatus { get; set; }
        int DeviceID { get; set; }
        Object CoreDevice { get; }
        I_network Network { get; set; }

        List<ClsDataFrame> Polling_cmd();
        void ProcessReply(ClsDataFrame txFrame, ClsDataFrame rxFrame);
        string Diag(int starting, int length);
    }
}
