/*
 * Command contract: a one-byte tag, a byte form, trace text, a settable response, a send-wait flag
 * and an expected response Type.
 */
using System;

namespace QUALARA.IO.Protocols.MDB
{
    public interface IMDBCommand
    {
        string GetTrace();
        byte GetTag();
        byte[] ToByteArray();
        IMDBRequestResponse MDBResponse { get; set; }
        bool IsWaitForSent();
        Type IsWaitForResponse();
    }
}
