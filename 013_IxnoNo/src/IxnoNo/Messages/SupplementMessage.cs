using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    public class SupplementMessage : BaseMessage
    {
        public Product Product { get; set; }

        public SupplementMessage(Product product)
        {
            Product = product;
        }
    }
}
