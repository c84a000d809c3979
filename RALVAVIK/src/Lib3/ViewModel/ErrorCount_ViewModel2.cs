/*
 * Holds the same kind of message and error counters as ErrorCount_ViewModel, but implements
 * INotifyPropertyChanged itself instead of deriving from BaseViewModel. Each writable property
 * compares the new value with its field and, only on a change, stores it and raises
 * PropertyChanged with its own name as a string literal. In the second group, only ErrorMsg has a
 * setter; the per-kind error counts are getters only.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;


namespace RALVAVIK.Lib3.ViewModel
{
    public class ErrorCount_ViewModel2: INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name is passed in explicitly because no CallerMemberName is used here. A name that
        /// differs from the property would notify a property that no binding watches.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



        // ==== total msg, succ, error =============
        #region total
        private int _totalMsg=0;
        private int _total_OKMsg=0;
        private int _total_ErrorMsg=0;

        private int _totalOpenChannelError=0;
        private int _totalSendError = 0;
        private int _totalReceiveError = 0;
        private int _totalCloseChannelError = 0;
        private int _totalOtherError = 0;

        public int TotalMsg
        {
            get { return this._totalMsg; }
            set
            {
                // An equal value raises nothing. For example, 3 to 3 is silent, while 3 to 4
                // raises one TotalMsg event.
                if (this._totalMsg != value)
                {
                    this._totalMsg = value;
                    // This literal must match the property name exactly, or a bound view will not
                    // refresh.
                    this.OnPropertyChanged("TotalMsg");
                }
            }
        }

        public int Total_OKMsg
        {
            get { return _total_OKMsg; }
            set
            {
                if (this._total_OKMsg != value)
                {
                    this._total_OKMsg = value;
                    this.OnPropertyChanged("Total_OKMsg");
                }
            }
        }
        public int Total_ErrorMsg
        {
            get { return _total_ErrorMsg; }
            set
            {
                if (this._total_ErrorMsg != value)
                {
                    this._total_ErrorMsg = value;
                    this.OnPropertyChanged("Total_ErrorMsg");
                }
            }
        }

        public int TotalOpenChannelError
        {
            get { return this._totalOpenChannelError; }
            set
            {
                if (this._totalOpenChannelError != value)
                {
                    this._totalOpenChannelError = value;
                    this.OnPropertyChanged("TotalOpenChannelError");
                }
            }
        }
        public int TotalSendError
        {
            get { return this._totalSendError; }
            set
            {
                if (this._totalSendError != value)
                {
                    this._totalSendError = value;
                    this.OnPropertyChanged("TotalSendError");
                }
            }
        }
        public int TotalReceiveError
        {
            get { return  this._totalReceiveError; }
            set
            {
                if (this._totalReceiveError != value)
                {
                    this._totalReceiveError = value;
                    // As in every setter here, the field is written before the event, so handlers
                    // that read the property see the new value.
                    this.OnPropertyChanged("TotalReceiveError");
                }
            }
        }
        public int TotalCloseChannelError
        {
            get { return this._totalCloseChannelError; }
            set
            {
                if (this._totalCloseChannelError != value)
                {
                    this._totalCloseChannelError = value;
                    this.OnPropertyChanged("TotalCloseChannelError");
                }
            }
        }
        public int TotalOtherError
        {
            get { return this._totalOtherError; }
            set
            {
                if (this._totalOtherError != value)
                {
                    this._totalOtherError = value;
                    this.OnPropertyChanged("TotalOtherError");
                }
            }
        }
        #endregion

        // ==== error msg out of total msg ===

        #region errorMsg
        private int _errorMsg=0;

        private int _openChannelError=0;
        private int _sendError=0;
        private int _receiveError=0;
        private int _closeChannelError=0;
        private int _otherError=0;

        /// <summary>
        /// The only writable member of this group, and the only one in it that raises change
        /// events.
        /// </summary>
        public int ErrorMsg
        {
            get { return this._errorMsg; }
            set
            {
                if (this._errorMsg != value)
                {
                    this._errorMsg = value;
                    this.OnPropertyChanged("ErrorMsg");
                }
            }
        }
        public int OpenChannelError
        {
            get { return this._openChannelError; }
        }
        public int SendError
        {
            get { return this._sendError; }
        }
        public int ReceiveChannelError
        {
            get { return this._receiveError; }
        }
        public int CloseChannelError
        {
            get { return this._closeChannelError; }
        }
        public int OtherError
        {
            get { return this._otherError; }
        }
        #endregion
    }
}
