/*
 * Declares an empty PaymentDeviceModel class with only a parameterless constructor.
 */
namespace LorsaLio.Module
{
    public class PaymentDeviceModel
    {
        public PaymentDeviceModel()
        {
        }
    }
}
