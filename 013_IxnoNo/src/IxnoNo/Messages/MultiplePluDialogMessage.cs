namespace IxnoNo.Messages
{
    /// <summary>
    /// Opens the dialog to choose one of several products with the same plu
    /// </summary>
    public class MultiplePluDialogMessage : DialogMessage
    {
    }
}
