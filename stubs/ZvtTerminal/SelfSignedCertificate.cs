// Part of the ZVT terminal stand-in: a self-signed server certificate made at start (no key material in the repository).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace ZvtTerminal
{
    internal static class SelfSignedCertificate
    {
        public static X509Certificate2 Create(string subject)
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

            var generator = new X509V3CertificateGenerator();
            var name = new X509Name(subject);
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, random));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(keys.Public);
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("terminal", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "terminal".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "terminal", X509KeyStorageFlags.Exportable);
            }
        }
    }
}
