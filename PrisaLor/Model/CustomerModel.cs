/*
 * Declares an empty customer model with no state.
 */
namespace PrisaLor.Model
{
    public class CustomerModel
    {
        #region Constructor
        public CustomerModel()
        {
        }
        #endregion
    }
}
