/*
 * Runs a fixed sequence of smart-card queries inherited from InsikaXmlExport and stops at the
 * first one that returns false. SmartCardInitialization reads the extended status first. It then
 * either checks the expiry month (version T.1.1.0) or reads the hash length and algorithm. Finally
 * it selects and reads the TIM certificate. IsTIMActivated refreshes the status and tests the
 * lifecycle value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime.InteropServices;

namespace DalraFen
{
    public class InsikaKasse : InsikaXmlExport
    {
        /// <summary>
        /// Marshalled as a single byte, so native callers get a one-byte bool rather than the
        /// default four-byte BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SmartCardInitialization()
        {
            if (!GetStatusExtended())
            {
                return false;
            }

            // check if TIM-Version is T.1.1.0
            if (TimVersion == "T.1.1.0")
            {
                // check if TIM is expired
                if (String.Compare(System.DateTime.Now.ToString("yyyyMM"), LastMonth) > 0)
                {
                    // Fixed-width yyyyMM strings compare like dates: "202405" against LastMonth
                    // "202404" is greater, so the TIM counts as expired, while the same month
                    // still passes.
                    ExceptionMessage = "Das TIM ist abgelaufen und nicht mehr gültig";
                    return false;
                }
            }
            else
            {
                // Determine Data Hash Length
                if (!GetStatusHashLength())
                {
                    return false;
                }

                // Determine Data Cryptographic Algorithm
                if (!GetDataCryptographicAlgorithm())
                {
                    return false;
                }
            }

            // Select the TIM-Certificate
            if (!SelectTimCertificate())
            {
                return false;
            }

            // Read the certificate
            return ReadCertificate() ? true : false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsTIMActivated()
        {
            if (!GetStatus())
            {
                return false;
            }

            // Relies on GetStatus having just refreshed LifeCycle, and any value other than 3
            // counts as not activated.
            return LifeCycle == 3;
        }
    }
}
