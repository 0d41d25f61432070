/*
 * Declares a boolean check of a message's signature against certificate bytes supplied with it.
 */
namespace QUALARA.IO.Crypto
{
    public interface IRSA
    {
        bool VerifySignature(byte[] message, byte[] signature, byte[] x509cer);
    }
}
