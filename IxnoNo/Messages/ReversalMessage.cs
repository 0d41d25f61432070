using System;
using IxnoNo.Utility;
using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    public enum DialogState
    {
        Undefined = 0,
        Yes = 1,
        No = 2,
        Ok = Yes
    }

    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class ReversalMessage : DialogMessage
    {
        private string _reversalComment;
        public string ReversalComment
        {
            get => _reversalComment;
            set
            {
                _reversalComment = value;
                RaisePropertyChanged("ReversalComment");
            }
        }
        public string DialogMessageType { get; set; }

        /// <summary>
        /// constructor with message to show as dialog
        /// </summary>
        /// <param name="type">the reversal type</param>
        /// <param name="typeString">the first part to print</param>
        public ReversalMessage(ReversalType type, string typeString = "Reversal")
        {
            MessageId = 85;
            MessageName = "ProductReversal";
            MessageTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
            DialogMessageType = typeString;
            Type = typeString;

            Payload = type;
        }

        /// <summary>
        /// Type of reversal to do/ show
        /// </summary>
        public enum ReversalType
        {
            //no dialogs
            InstantReversal,
            //with dialog
            ReversalComment,
            //only notifies user about the reversal
            ReversalWarning,

            //with warning dialog -> user respond -> message send to authority
            ReversalRefuse,
            //with response wait
            ReversalRefuseUser,

            //reversal of a whole order
            Order,
            //instant cancel of the last order line
            InstantCancel
        }
    }
}
