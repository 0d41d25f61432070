namespace GarnoFen.Messages
{
    public class MultiplePluDialogMessage : DialogMessage
    {
    }
}
