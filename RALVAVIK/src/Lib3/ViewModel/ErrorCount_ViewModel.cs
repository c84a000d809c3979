/*
 * Holds message and error counters for data binding, in two groups: running totals, and errors
 * counted out of the total messages. Every setter goes through BaseViewModel.SetProperty, so
 * PropertyChanged fires only when a count actually changes, and it names the property, not the
 * field. The class only stores values. Nothing keeps a total equal to the sum of its parts or
 * stops a count from going negative, so callers must keep the counts consistent.
 */
using System.Runtime.CompilerServices;

// model view
namespace RALVAVIK.Lib3.ViewModel
{
    public class ErrorCount_ViewModel : BaseViewModel
    {
        // ==== total msg, succ, error =============
        #region total
        private int _totalMsg = 0;
        private int _total_OKMsg = 0;
        private int _total_ErrorMsg = 0;

        private int _totalOpenChannelError = 0;
        private int _totalSendError = 0;
        private int _totalReceiveError = 0;
        private int _totalCloseChannelError = 0;
        private int _totalOtherError = 0;
        #endregion

        // ==== error msg out of total msg ===

        #region errorMsg
        private int _errorMsg = 0;

        private int _openChannelError = 0;
        private int _sendError = 0;
        private int _receiveError = 0;
        private int _closeChannelError = 0;
        private int _otherError = 0;
        private int _errorMsgAfterSwitch = 0;
        #endregion

        // ==== total msg, succ, error =============
        #region total
        public int TotalMsg
        {
            get { return this._totalMsg; }
            // An increment such as TotalMsg++ reads the getter and then writes through this
            // setter, raising one notification per change.
            set { this.SetProperty(ref this._totalMsg, value); }
        }

        public int Total_OKMsg
        {
            get { return _total_OKMsg; }
            set { this.SetProperty(ref this._total_OKMsg, value); }
        }
        public int Total_ErrorMsg
        {
            get { return _total_ErrorMsg; }
            set { this.SetProperty(ref this._total_ErrorMsg, value); }
        }

        public int TotalOpenChannelError
        {
            get { return this._totalOpenChannelError; }
            set { this.SetProperty(ref this._totalOpenChannelError, value); }
        }
        public int TotalSendError
        {
            get { return this._totalSendError; }
            set { this.SetProperty(ref this._totalSendError, value); }
        }
        public int TotalReceiveError
        {
            get { return  this._totalReceiveError; }
            set { this.SetProperty(ref _totalReceiveError, value); }
        }
        public int TotalCloseChannelError
        {
            get { return this._totalCloseChannelError; }
            set { this.SetProperty(ref this._totalCloseChannelError, value); }
        }
        public int TotalOtherError
        {
            get { return this._totalOtherError; }
            set { this.SetProperty(ref this._totalOtherError, value); }
        }
        #endregion

        // ==== error msg out of total msg ===

        #region errorMsg
        public int ErrorMsg
        {
            get { return this._errorMsg; }
            set { this.SetProperty(ref this._errorMsg, value); }
        }
        public int OpenChannelError
        {
            get { return this._openChannelError; }
            set { this.SetProperty(ref this._openChannelError, value); }
        }
        public int SendError
        {
            get { return this._sendError; }
            set { this.SetProperty(ref this._sendError, value); }
        }
        /// <summary>
        /// The event is named ReceiveChannelError, after this property, though the field is
        /// _receiveError. Bindings must use the property name.
        /// </summary>
        public int ReceiveChannelError
        {
            get { return this._receiveError; }
            set { this.SetProperty(ref this._receiveError, value); }
        }
        public int CloseChannelError
        {
            get { return this._closeChannelError; }
            set { this.SetProperty(ref this._closeChannelError, value); }
        }
        public int OtherError
        {
            get { return this._otherError; }
            set { this.SetProperty(ref this._otherError, value); }
        }
        /// <summary>
        /// Unlike the other counters in this group, it has no counterpart among the totals.
        /// </summary>
        public int ErrorMsgAfterSwitch
        {
            get { return this._errorMsgAfterSwitch; }
            set { this.SetProperty(ref this._errorMsgAfterSwitch, value); }
        }
        #endregion
    }
}
