/*
 * Data holder with settable properties, where errorMessage starts as an empty string instead of
 * null.
 */
using System;

namespace PrisaLor.Module
{
    public class PhoneHomeResponse
    {
        public Int32 Id { get; set; }
        public String customerID { get; set; }
        public String softwareID { get; set; }
        public String softwareName { get; set; }
        public String lastSoftwareVersion { get; set; }
        public Int64 lizenzExpireDate { get; set; }
        public String errorMessage { get; set; } = String.Empty;
    }
}
