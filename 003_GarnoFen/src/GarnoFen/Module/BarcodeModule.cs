namespace GarnoFen.Module
{
    public class BarcodeModule
    {
    }
}
