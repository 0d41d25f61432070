using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication with the device embedded into the pos 
    /// </summary>
    public class RoutedBarcodeMessage : BaseMessage
    {
    }
}
