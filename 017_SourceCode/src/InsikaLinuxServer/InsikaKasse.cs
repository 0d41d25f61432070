using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime.InteropServices;

namespace InsikaLinuxServer
{
    public class InsikaKasse : InsikaXMLExport
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SmartCardInitialization()
        {
            if (!GetStatusExtended())
            {
                return false;
            }

            // check if TIM-Version is T.1.1.0
            if (GetTIMVersion() == "T.1.1.0")
            {
                // check if TIM is expired
                if (String.Compare(System.DateTime.Now.ToString("yyyyMM"), GetLastMonth()) > 0)
                {
                    SetErrorMessage("Das TIM ist abgelaufen und nicht mehr gültig");
                    return false;
                }
            }
            else
            {
                // Determine Data Hash Length
                if (!GetDataHashLength())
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
            if (!SelectTIMCertificate())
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

            return GetLifeCycle() == 3;
        }
    }
}
