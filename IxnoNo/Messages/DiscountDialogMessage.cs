/*
 * Dialog message subtype that adds no members and differs from its base only by type.
 */
namespace IxnoNo.Messages
{
    public class DiscountDialogMessage : DialogMessage
    {
    }
}
