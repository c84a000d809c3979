/*
 * Contract for a network that holds devices by ID up to MaxDevice and works through two frame
 * queues. Setup supplies a command queue and a polling queue, the Fill methods load them, and
 * ProcessReply takes a sent frame together with its reply.
 */
using RALVAVIK.Lib.Devices;
using System.Collections.Generic;

namespace RALVAVIK.Lib.Comm
{
    public interface I_network
    {
        int MaxDevice { get; }
        int NumOfDevice { get; }
        I_device Device(int xDeviceID);
        void RemoveDevice(int xDeviceID);
        int AppendDevice(I_device xDevice);
        int AddDevice(int yDeviceID, I_device yDevice);
        void Setup(Queue<ClsDataFrame> xCmdQueue, Queue<ClsDataFrame> xPollQueue);
        void FillPollingQueue();
        void FillCmdQueue(int xDeviceID, List<ClsDataFrame> xCmd);
        void FillCmdqueue(int xDeviceID, ClsDataFrame xCmd);
        void ProcessReply(ClsDataFrame txFrame, ClsDataFrame rxFrame);
    }
}
