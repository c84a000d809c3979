namespace RALVAVIK.Lib.Comm.Channel
{
    // Channel:: 
    //  it defines 
    //  	how to get into the network
    //      how to get data out/in
    //
    //  it protect the networks from
    //      the network/interface errors
    //  
    //  it should provide diagnostic tool
    // Implustration to the terms 
    //  Network:    heartbeat
    //              poll
    //              monitor
    //  Channel   
    //      Serial port (any byte move in or move out only on first in first out basis
    //      - there will not be any interleaving of packets 
    //      - the only error detected by the serial port driver is the clock rate
    //      such as char alignment errors, but the driver will still deliver the 8bits within the 11 bit structure
    public interface I_Channel
    {
        /// <summary>
        /// TCP_Channel returns null here, so callers must allow for a missing buffer.
        /// </summary>
        ClsRoundRibbonBuffer RxBuffer { get; }

        /// <summary>
        /// Each call returns 0 on success or a negative CommErrorCode value.
        /// </summary>
        int OpenChannel();
        int CloseChannel();
        int Send(ClsDataFrame txFrame);
        /// <summary>
        /// Sends txFrame and fills rxFrame with the matching reply; a positive result is the reply
        /// length.
        /// </summary>
        int SendReceive_OneMessage(ClsDataFrame txFrame, ClsDataFrame rxFrame);
        string ErrorMsg();
    }
}
