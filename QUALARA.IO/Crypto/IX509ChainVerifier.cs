/*
 * Declares adding and removing certificates as raw bytes, and a boolean verification of a given
 * certificate.
 */
namespace QUALARA.IO.Crypto
{
    public interface IX509ChainVerifier
    {
        void AddCer(byte[] x509cer);
        void RemoveCer(byte[] x509cer);
        bool Verify(byte[] x509cer);
    }
}
