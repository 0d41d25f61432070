/*
 * Dialog message subtype with no added members, distinguished only by its type.
 */
namespace IxnoNo.Messages
{
    public class MultiplePluDialogMessage : DialogMessage
    {
    }
}
