/*
 * Builds a reversal dialog message with a fixed id and name, the current local time as a
 * millisecond epoch, a caller-chosen type label and the reversal kind as payload.
 */
using System;

namespace LorsaLio.Messages
{
    public class ReversalMessage : DialogMessage
    {
        private string _reversalComment;

        public enum ReversalType
        {
            InstantReversal,
            ReversalComment,
            ReversalWarning,
            ReversalRefuse,
            ReversalRefuseUser
        }

        public ReversalMessage(ReversalType type, string typeString = "Reversal")
        {
            MessageId = 85;
            MessageName = "ProductReversal";
            MessageTime = Utility.DateUtility.ToMillisecondEpoch(DateTime.Now);
            Type = typeString;
            Payload = type;
        }

        public string ReversalComment
        {
            get => _reversalComment;
            // The change notification uses the literal property name, so renaming the property
            // needs this string changed too.
            set
            {
                _reversalComment = value;
                RaisePropertyChanged("ReversalComment");
            }
        }
    }
}
