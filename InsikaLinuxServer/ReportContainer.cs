using System;

namespace InsikaLinuxServer
{
    public class ReportContainer
    {
        public Int64 turnover = 0;
        public Int64 negativeTurnover = 0;
        public Int64 valueAddedTax = 0;
        public UInt32 valueAddedTaxRate = 0;
        public UInt32 bookingsCounter = 0;
        public Boolean flagTurnoverOverflow = false;
        public Boolean flagChangeAddedTaxRate = false;
    }
}
