/*
 * Verifies an RSA signature over a message with the public key of the given certificate, hashing
 * the message with SHA-256. A CryptographicException is written to the console and reported as
 * false.
 */
using QUALARA.IO.Crypto;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QUALARA.Shared.Crypto
{
    public class RSA : IRSA
    {
        public bool VerifySignature(byte[] message, byte[] signature, byte[] x509cer)
        {
            bool result = false;
            X509Certificate2 x509Cert = new X509Certificate2(x509cer);
            try
            {
                // VerifyData hashes the message itself, so callers pass the raw message bytes and
                // not a precomputed digest.
                result = (x509Cert.PublicKey.Key as RSACryptoServiceProvider).VerifyData(message, CryptoConfig.MapNameToOID("SHA256"), signature);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
            }

            return result;
        }
    }
}
