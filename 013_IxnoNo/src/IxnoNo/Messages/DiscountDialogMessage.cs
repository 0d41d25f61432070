namespace IxnoNo.Messages
{
    /// <summary>
    /// Opens the discount dialog
    /// </summary>
    public class DiscountDialogMessage : DialogMessage
    {
    }
}
