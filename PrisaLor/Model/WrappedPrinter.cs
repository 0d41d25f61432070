/*
 * Pairs a printer's name with its integer id.
 */
using System;

namespace PrisaLor.Model;

public class WrappedPrinter
{
    public string PrinterName
    {
        get;
        set;
    }

    public Int32 PrinterId
    {
        get;
        set;
    }
}
