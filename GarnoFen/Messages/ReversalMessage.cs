/*
 * Builds the product-reversal message with fixed ID 85, fixed name and the current time in epoch
 * milliseconds. The chosen ReversalType travels as Payload, and ReversalComment raises a change
 * notification whenever it is set.
 */
using System;
using GarnoFen.Utility;

namespace GarnoFen.Messages
{
    public class ReversalMessage : DialogMessage
    {
        public enum ReversalType
        {
            InstantReversal,
            ReversalComment,
            ReversalWarning,
            ReversalRefuse,
            ReversalRefuseUser
        }


        private string _reversalComment;

        public string ReversalComment
        {
            get => _reversalComment;

            set
            {
                _reversalComment = value;
                RaisePropertyChanged(nameof(ReversalComment));
            }
        }

        public ReversalMessage(ReversalType type, string typeString = "Reversal")
        {
            MessageId = 85;
            MessageName = "ProductReversal";
            MessageTime = DateTime.Now.ToMillisecondEpoch();
            // Type is "Reversal" unless the caller passes another string.
            Type = typeString;
            Payload = type;
        }
    }

}
