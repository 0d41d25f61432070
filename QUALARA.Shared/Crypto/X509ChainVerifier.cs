/*
 * Decides whether a certificate chains up to one of four root certificates built into the class as
 * base64 constants. The static constructor decodes those constants once into the static
 * X509TestCA, X509TestCA2, X509ProdCA and X509ProdCA2 properties. Each instance owns one
 * X509Chain. The AddCer and RemoveCer overloads change that chain's ExtraStore, so intermediates
 * must be added before Verify for the chain builder to find them. Verify builds the chain with
 * revocation checks off and unknown authorities allowed. It then accepts only when the last chain
 * element equals one of the four roots byte for byte.
 */
using QUALARA.IO.Crypto;
using QUALARA.Log;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QUALARA.Shared.Crypto
{
    public class X509ChainVerifier : IX509ChainVerifier
    {
        /// <summary>
        /// Holds the state shared by all calls on this instance. ExtraStore contents persist
        /// between Verify calls, and each Verify overwrites the revocation and verification
        /// settings of the ChainPolicy. After Build the chain keeps the elements of its most recent
        /// build, which Verify reads right after building.
        /// </summary>
        private X509Chain _chain;

        /// <summary>
        /// Base64 certificate text decoded into X509TestCA by the static constructor. Changing it
        /// changes one of the roots Verify accepts, and it must stay valid base64 or the class
        /// cannot initialize.
        /// </summary>
        private const string CATestPEM = "MIIDvjCCAqagAwIBAgIBATANBgkqhkiG9w0BAQsFADBJMQswCQYDVQQG" +
            "EwJERTENMAsGA1UEChMERkVJRzEUMBIGA1UECxMLRGV2ZWxvcG1lbnQx" +
            "FTATBgNVBAMTDFRlc3QgUm9vdCBDQTAeFw0xNDA0MDEwMDAwMDBaFw0z" +
            "MDEyMzEyMzU5MDBaMEkxCzAJBgNVBAYTAkRFMQ0wCwYDVQQKEwRGRUlH" +
            "MRQwEgYDVQQLEwtEZXZlbG9wbWVudDEVMBMGA1UEAxMMVGVzdCBSb290" +
            "IENBMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA1vexl+xp" +
            "ajU+BxuyFisEkiGzEjjb5P1+sp54k6k4geRekE0Cf3R0DJLl6miDk0PS" +
            "tA5IPykTM3d0nwb0eprvDBRPB+z2/MHEXNQdKmxI6k1Qq14q5NEjHWo8" +
            "Lr5h7SW4DLQnoGmgeV5/v09k/C1t1y8ILO35Okx0DQ/MGYQW3R6uKLPt" +
            "13rt5p7 /P4sAcSZy21p6HvWlK5+BakB3Goh+qvCkcBR+0hx//fNGcMcr" +
            "f/JP6XT7xWieWbRIoiqUO27JBDaLVqh0Zj/1eblt+4hObK1eYO9oV5Rt" +
            "GZmup7fRSz4eGcmX1iVkJSbG0lH6z/GvARzyMz7/vSxwtXv6ydSzpQID" +
            "AQABo4GwMIGtMAwGA1UdEwQFMAMBAf8wHQYDVR0OBBYEFBL8riJb3z4S" +
            "jFZ5zxw4WpvrhUiXMHEGA1UdIwRqMGiAFBL8riJb3z4SjFZ5zxw4Wpvr" +
            "hUiXoU2kSzBJMQswCQYDVQQGEwJERTENMAsGA1UEChMERkVJRzEUMBIG" +
            "A1UECxMLRGV2ZWxvcG1lbnQxFTATBgNVBAMTDFRlc3QgUm9vdCBDQYIB" +
            "ATALBgNVHQ8EBAMCAYYwDQYJKoZIhvcNAQELBQADggEBAC/dMj0MAn+8" +
            "8f2Fw88tWlANk6qAzd0djxyZhzQub3IGGaq1iK+r7PVhVggfAjc2jbus" +
            "lLS16ocryRWX8IIkoVEZkXhFJEJzHgKId661/ytpZy9diiyd9mxsOgg8" +
            "zMC3PKBQEBZHNV2UZjdt1ZT+t0BAfipP0b9yWeQ2LPihz46ac2g5R/d4" +
            "AKzPiGzLHei0FeYmXsSk44V0oui3VKqm6g16OaGcL0qHwEguL5lPSj59" +
            "9JPSveubDCC8YAVnKuSDmE+tB09V2euYkJOp+2FNoUizc2H/Tq50G/Ad" +
            "fGfiB+lXvXBeJeJe+btSDWo7brYbB9Mdr+Fdzyw3zbtVkl7ueH8 =";

        /// <summary>
        /// Base64 certificate text decoded into X509TestCA2 by the static constructor; it is
        /// accepted as a root alongside the other three.
        /// </summary>
        private const string CATestPEM2 = "MIIDajCCAlKgAwIBAgIBATANBgkqhkiG9w0BAQsFADBJMQswCQYDVQQGEwJERTENMAsGA1UE" +
            "ChMERkVJRzEUMBIGA1UECxMLRGV2ZWxvcG1lbnQxFTATBgNVBAMTDFRlc3QgUm9vdCBDQTAe" +
            "Fw0yMDAxMjEwODA5MjNaFw0zODAxMTAwODA5MjNaMEkxCzAJBgNVBAYTAkRFMQ0wCwYDVQQK" +
            "EwRGRUlHMRQwEgYDVQQLEwtEZXZlbG9wbWVudDEVMBMGA1UEAxMMVGVzdCBSb290IENBMIIB" +
            "IjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA1vexl+xpajU+BxuyFisEkiGzEjjb5P1+" +
            "sp54k6k4geRekE0Cf3R0DJLl6miDk0PStA5IPykTM3d0nwb0eprvDBRPB+z2/MHEXNQdKmxI" +
            "6k1Qq14q5NEjHWo8Lr5h7SW4DLQnoGmgeV5/v09k/C1t1y8ILO35Okx0DQ/MGYQW3R6uKLPt" +
            "13rt5p7/P4sAcSZy21p6HvWlK5+BakB3Goh+qvCkcBR+0hx//fNGcMcrf/JP6XT7xWieWbRI" +
            "oiqUO27JBDaLVqh0Zj/1eblt+4hObK1eYO9oV5RtGZmup7fRSz4eGcmX1iVkJSbG0lH6z/Gv" +
            "ARzyMz7/vSxwtXv6ydSzpQIDAQABo10wWzAdBgNVHQ4EFgQUEvyuIlvfPhKMVnnPHDham+uF" +
            "SJcwHwYDVR0jBBgwFoAUEvyuIlvfPhKMVnnPHDham+uFSJcwDAYDVR0TBAUwAwEB/zALBgNV" +
            "HQ8EBAMCAYYwDQYJKoZIhvcNAQELBQADggEBAIw4O9JwWpvpCicqriCimkc/n044lq3bRMzM" +
            "ev2Shem8LdaDLbKQMSPRM8nHaIYuAzlBEFJSYdrUTaz8SL4SRv1pYLgDE6emE1N56Ld+ut0f" +
            "pdenvtk3dyvb71oR867a/OGXYzXVehXr7+pU0xEDvrP5kNUleUUoYZFyaSUEIfoGn1iIG3Xz" +
            "mHo3+UOBVSH8/LIqkJTRBs5fi+6CYPKjfpdDVAjyHh4tTa75SnRArfPOQnPpi1pFF5WOuQcW" +
            "zrXUaPw0IcVkB+dvqeEKxSqcd5kno2RPotOsWWKtgt3Sn7x5cCH5Y7awzUoCTMVbsqwFkw5w" +
            "Wms24dJAFyei8vNSTxk =";

        /// <summary>
        /// Base64 certificate text decoded into X509ProdCA by the static constructor.
        /// </summary>
        private const string CAProdPEM = "MIIEcTCCA1mgAwIBAgIBATANBgkqhkiG9w0BAQsFADCBg" +
                             "jELMAkGA1UEBhMCREUxDjAMBgNVBAgTBUhlc3Nl" +
                             "MREwDwYDVQQHEwhXZWlsYnVyZzEdMBsGA1UEChMU" +
                             "RkVJRyBFTEVDVFJPTklDIEdtYkgxDTALBgNVBAsT" +
                             "BE9CSUQxIjAgBgNVBAMTGUZFSUcgUHJvZHVjdGlv" +
                             "biBSb290IENBIDEwHhcNMTUwODIwMDAwMDAwWhcN" +
                             "MzAwODE5MjM1OTU5WjCBgjELMAkGA1UEBhMCREUx" +
                             "DjAMBgNVBAgTBUhlc3NlMREwDwYDVQQHEwhXZWls" +
                             "YnVyZzEdMBsGA1UEChMURkVJRyBFTEVDVFJPTklD" +
                             "IEdtYkgxDTALBgNVBAsTBE9CSUQxIjAgBgNVBAMT" +
                             "GUZFSUcgUHJvZHVjdGlvbiBSb290IENBIDEwggEi" +
                             "MA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC5" +
                             "KvPUBIgaUxiqM8p48peCq0cz6F/7kinFs529XmXt" +
                             "j40U78P2KV0vx91QJF2nqNMUOJ3y+09MHmM45DMp" +
                             "Pw1DJfVyE+qDgT5YmStV5y/C/Y4t4whfegcsb6sP" +
                             "TsAhHkluqXhD25fUTeJOUwSHEunSDpc2+dLpoCKV" +
                             "E4n3NNrty3Ow18i9vgvs0RXmF1qTlA0gE70KEFTZ" +
                             "MRHS1YSQi0xFxxQ11owC0/hP5GDuZjsYMqYjvC38" +
                             "DqT6eCfhFCQCr5USlYnhuy4gmOrTukAQbeIiMU9k" +
                             "8vjAgMsiFpgK1GjS2TVpYXw9l/1knM7zdcK7aAce" +
                             "34kOpX0iC9Ejp+pK7oq5AgMBAAGjge8wgewwDAYD" +
                             "VR0TBAUwAwEB/zAdBgNVHQ4EFgQU2/mPIgfqEaseXOsP" +
                             "PgcvmiE4/3Ewga8GA1UdIwSBpzCBpIAU2/mPIgfqEaseXOsP" +
                             "PgcvmiE4/3GhgYikgYUwgYIxCzAJBgNVBAYTAkRFMQ4wDAYD" +
                             "VQQIEwVIZXNzZTERMA8GA1UEBxMIV2VpbGJ1cmcxHTAbBgNV" +
                             "BAoTFEZFSUcgRUxFQ1RST05JQyBHbWJIMQ0wCwYDVQQLEwRP" +
                             "QklEMSIwIAYDVQQDExlGRUlHIFByb2R1Y3Rpb24gUm9vdCBD" +
                             "QSAxggEBMAsGA1UdDwQEAwICBDANBgkqhkiG9w0BAQsFAAOC" +
                             "AQEAZG/50mAWJSqFvimT67S5k30dn2t1O8ik1rQAii0zeUPU" +
                             "2F2zXVPADVGIKfezURiwWJYqE8MBYRLMz1UFt+gP3Z31BFim" +
                             "mFfOGDQa9PgZzCBeSRueogmW67rUlnSRiaqwrKCdZznUws9K" +
                             "XMdgck2ZRPqvmMT0AWAH6zSQvtUpruhDRI/KVOJ0iYm9GBdT" +
                             "r2m/uQcN5NqGGhhrWRU7y1IYlLUH3a6Sh8TxnfrpLwbSreVG" +
                             "GG27z4q7qePcSQYYiRQ4sRbC4horvzofBccF/jKY5M1xr+zY" +
                             "Uxx9kflCBWZDncYsTI7g42Rl7yVstgY4aoM246J1NMq7nNkS" +
                             "JH99Lm/6gQ==";

        /// <summary>
        /// Base64 certificate text decoded into X509ProdCA2 by the static constructor.
        /// </summary>
        private const string CAProdPEM2 = "MIID3jCCAsagAwIBAgIBATANBgkqhkiG9w0BAQsFADCBgjELMAkGA1UEBhMCREUxDjAMBgNV" +
            "BAgTBUhlc3NlMREwDwYDVQQHEwhXZWlsYnVyZzEdMBsGA1UEChMURkVJRyBFTEVDVFJPTklD" +
            "IEdtYkgxDTALBgNVBAsTBE9CSUQxIjAgBgNVBAMTGUZFSUcgUHJvZHVjdGlvbiBSb290IENB" +
            "IDEwHhcNMjAwMTAxMDAwMDAwWhcNMzgwMTEwMDAwMDAwWjCBgjELMAkGA1UEBhMCREUxDjAM" +
            "BgNVBAgTBUhlc3NlMREwDwYDVQQHEwhXZWlsYnVyZzEdMBsGA1UEChMURkVJRyBFTEVDVFJP" +
            "TklDIEdtYkgxDTALBgNVBAsTBE9CSUQxIjAgBgNVBAMTGUZFSUcgUHJvZHVjdGlvbiBSb290" +
            "IENBIDEwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC5KvPUBIgaUxiqM8p48peC" +
            "q0cz6F / 7kinFs529XmXtj40U78P2KV0vx91QJF2nqNMUOJ3y+09MHmM45DMpPw1DJfVyE+qD" +
            "gT5YmStV5y/C/Y4t4whfegcsb6sPTsAhHkluqXhD25fUTeJOUwSHEunSDpc2+dLpoCKVE4n3" +
            "NNrty3Ow18i9vgvs0RXmF1qTlA0gE70KEFTZMRHS1YSQi0xFxxQ11owC0/hP5GDuZjsYMqYj" +
            "vC38DqT6eCfhFCQCr5USlYnhuy4gmOrTukAQbeIiMU9k8vjAgMsiFpgK1GjS2TVpYXw9l/1k" +
            "nM7zdcK7aAce34kOpX0iC9Ejp+pK7oq5AgMBAAGjXTBbMB0GA1UdDgQWBBTb+Y8iB+oRqx5c" +
            "6w8+By+aITj/cTAfBgNVHSMEGDAWgBTb+Y8iB+oRqx5c6w8+By+aITj/cTAMBgNVHRMEBTAD" +
            "AQH/MAsGA1UdDwQEAwICBDANBgkqhkiG9w0BAQsFAAOCAQEAPODyrGHsIgAODHXNGX1tN4wB" +
            "SUNxL2d4LFBcCIlz3Y4Ibw8TNIe/0WcYZPlrlOeTexw+qlkKqWwL4o5TiN2TPCoUPlwxLZLV" +
            "KkWPgwiGcaicLy5QnJPYmRk/URkesx1G8XMQO2za6Kuma2IpWzHy5HfBDv1kK4WahavrTIpE" +
            "q/rHwoXvQ9v8vXAFD5Y5xEqo7VallFABZqAL3022SXmQv9MS7RtnUyh8dnFflQGPOcwYfXo3" +
            "cXovOVQLxOvr1hehnvV7SbKMERyTiZZqyaQNO3g+Yuot3hRke5UdC6p3o26r+4hl8VBrXSc8" +
            "vVDzEkFmQmgCmtSS8QxOwI68DD1cdQ==";

        /// <summary>
        /// These four properties are set once, before any instance is created, and only the static
        /// constructor can assign them. Verify compares their RawData with the top certificate of
        /// each built chain.
        /// </summary>
        public static X509Certificate2 X509TestCA { get; private set; }
        public static X509Certificate2 X509TestCA2 { get; private set; }
        public static X509Certificate2 X509ProdCA { get; private set; }
        public static X509Certificate2 X509ProdCA2 { get; private set; }

        /// <summary>
        /// Each instance gets its own chain, so certificates added through one verifier are not
        /// seen by another.
        /// </summary>
        public X509ChainVerifier()
        {
            _chain = new X509Chain();
        }

        /// <summary>
        /// Runs once, before the first use of the class. A malformed constant makes
        /// FromBase64String or the certificate constructor throw, and that exception surfaces as a
        /// TypeInitializationException on any later use of the class.
        /// </summary>
        static X509ChainVerifier()
        {
            X509TestCA = new X509Certificate2(Convert.FromBase64String(CATestPEM));
            X509TestCA2 = new X509Certificate2(Convert.FromBase64String(CATestPEM2));
            X509ProdCA = new X509Certificate2(Convert.FromBase64String(CAProdPEM));
            X509ProdCA2 = new X509Certificate2(Convert.FromBase64String(CAProdPEM2));
        }

        /// <summary>
        /// Parses the bytes into a certificate and puts it in the chain's ExtraStore. From there
        /// Build can use it as an intermediate or root when linking a target certificate upward.
        /// </summary>
        public void AddCer(byte[] x509cer)
        {
            X509Certificate2 x509Cert = new X509Certificate2(x509cer);
            if (x509Cert != null)
            {
                AppLog.Debug(LogCategory.Certificate, "X509ChainVerifier::AddCer ", "add certificate to ExtraStore " + x509Cert.Subject);
                _chain.ChainPolicy.ExtraStore.Add(x509Cert);
            }
        }

        /// <summary>
        /// Same as the byte overload for a certificate that is already parsed. x509Cert must not be
        /// null, because its Subject is read for the log before the add.
        /// </summary>
        public void AddCer(X509Certificate2 x509Cert)
        {
            AppLog.Debug(LogCategory.Certificate, "X509ChainVerifier::AddCer ", "add certificate to ExtraStore " + x509Cert.Subject);
            _chain.ChainPolicy.ExtraStore.Add(x509Cert);
        }

        /// <summary>
        /// Parses the bytes and removes the matching certificate from the ExtraStore, so later
        /// Verify calls can no longer use it to complete a chain.
        /// </summary>
        public void RemoveCer(byte[] x509cer)
        {
            X509Certificate2 x509Cert = new X509Certificate2(x509cer);
            if (x509Cert != null)
            {
                AppLog.Debug(LogCategory.Certificate, "X509ChainVerifier::RemoveCer ", "remove certificate from ExtraStore " + x509Cert.Subject);
                _chain.ChainPolicy.ExtraStore.Remove(x509Cert);
            }
        }

        /// <summary>
        /// Removal overload for a parsed certificate; as in AddCer, Subject is read for the log
        /// before the store is touched.
        /// </summary>
        public void RemoveCer(X509Certificate2 x509Cert)
        {
            AppLog.Debug(LogCategory.Certificate, "X509ChainVerifier::RemoveCer ", "remove certificate from ExtraStore " + x509Cert.Subject);
            _chain.ChainPolicy.ExtraStore.Remove(x509Cert);
        }

        /// <summary>
        /// Parses the bytes into a certificate, then follows the same three steps as the
        /// X509Certificate2 overload: set the policy, build the chain, and compare the chain's top
        /// certificate with the four embedded roots.
        /// </summary>
        public bool Verify(byte[] x509cer)
        {
            string method = "X509ChainVerifier::Verify ";
            // With revocation not checked, no CRL or OCSP lookup happens and a revoked certificate
            // is not rejected on that ground.
            _chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // AllowUnknownCertificateAuthority lets Build succeed when the chain ends in a root
            // the system store does not trust. The byte comparison below is what limits the
            // accepted roots to the four constants.
            _chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

            X509Certificate2 x509Cert = new X509Certificate2(x509cer);
            if (x509Cert != null)
            {
                AppLog.Debug(LogCategory.Security, method, "Verify certificate: " + x509Cert.Subject);

                // Build returns false for chain errors that the flags do not cover, such as an
                // expired certificate or a broken signature. The failure reasons in ChainStatus
                // are not logged here.
                if (!_chain.Build(x509Cert))
                {
                    AppLog.Error(LogCategory.General, method, "_chain.Build failed for: " + x509Cert.Subject);
                    AppLog.Error(LogCategory.General, method, "certificate validation failed");

                    return false;
                }

                // The last element is the top of the chain. For example, with the target, one
                // intermediate and a root in ExtraStore, Count is 3 and index 2 holds the root.
                // RawData is compared byte for byte, so a root with the same key but any other
                // certificate content is rejected unless it is added to this list.
                if (_chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509TestCA.RawData) ||
                    _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509TestCA2.RawData) ||
                    _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509ProdCA.RawData) ||
                    _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509ProdCA2.RawData))
                {
                    AppLog.Debug(LogCategory.Security, method, "Root CA successfully verified: " + _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.Subject);
                    return true;
                }
                else
                {
                    AppLog.Error(LogCategory.General, method, "unknown Root CA: " + _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.Subject);
                    // Logs the full base64 DER of the unrecognised top certificate at debug level,
                    // next to the subject logged as an error.
                    AppLog.Debug(LogCategory.General, method, "Root CA: " + Convert.ToBase64String(_chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.Export(X509ContentType.Cert)));
                }
            }

            // Reached after an unknown root has been logged.
            AppLog.Error(LogCategory.General, method, "certificate validation failed");
            return false;
        }

        /// <summary>
        /// Runs the same checks as the byte overload without parsing. x509Cert must not be null,
        /// since its Subject is logged before Build.
        /// </summary>
        public bool Verify(X509Certificate2 x509Cert)
        {
            string method = "X509ChainVerifier::Verify ";
            _chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            _chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

            AppLog.Debug(LogCategory.Security, method, "Verify certificate: " + x509Cert.Subject);

            if (!_chain.Build(x509Cert))
            {
                AppLog.Error(LogCategory.General, method, "_chain.Build failed for: " + x509Cert.Subject);
                AppLog.Error(LogCategory.General, method, "certificate validation failed");

                return false;
            }

            // Same four-way root comparison as in the byte overload. A root added or removed here
            // must also be changed there, or the two overloads will accept different chains.
            if (_chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509TestCA.RawData) ||
                _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509TestCA2.RawData) ||
                _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509ProdCA.RawData) ||
                _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.RawData.SequenceEqual(X509ProdCA2.RawData))
            {
                AppLog.Debug(LogCategory.Security, method, "Root CA successfully verified: " + _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.Subject);
                return true;
            }
            else
            {
                AppLog.Error(LogCategory.General, method, "unknown Root CA: " + _chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.Subject);
                AppLog.Debug(LogCategory.General, method, "Root CA: " + Convert.ToBase64String(_chain.ChainElements[_chain.ChainElements.Count - 1].Certificate.Export(X509ContentType.Cert)));
            }

            AppLog.Error(LogCategory.General, method, "certificate validation failed");
            return false;
        }
    }
}
