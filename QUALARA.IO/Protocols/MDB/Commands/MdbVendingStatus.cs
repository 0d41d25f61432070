/*
 * Vending outcomes are explicitly numbered one to three, so the default value zero matches no
 * named member.
 */
namespace QUALARA.IO.Protocols.MDB.Commands
{
    public enum VandingState
    {
        VendingCancel = 1,
        VendingSuccess = 2,
        VendingFailure = 3
    }
}
