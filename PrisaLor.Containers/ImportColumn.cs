/*
 * Describes one named import column whose value is kept as a string. It is tagged with a protobuf
 * well-known Type rather than a System.Type.
 */
using Google.Protobuf.WellKnownTypes;
using System;

namespace PrisaLor.Containers
{
    public class ImportColumn
    {
        public string Name { get; set; }
        public string Data { get; set; }
        public Google.Protobuf.WellKnownTypes.Type DataType { get; set; }
    }
}
