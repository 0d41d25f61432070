/*
 * One import row: a list of columns that starts empty rather than null, plus the System.Type the
 * row is meant to become.
 */
using System;
using System.Collections.Generic;

namespace PrisaLor.Containers
{
    public class ImportRow
    {
        public List<ImportColumn> Data { get; set; } = new List<ImportColumn>();

        public System.Type ImportObjectType { get; set; }
    }
}
