namespace GarnoFen.Messages
{
    public class DiscountDialogMessage : DialogMessage
    {
    }
}
