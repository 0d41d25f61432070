namespace LorsaLio.Utility
{
    public static class MathUtilities
    {
        public static float CalculatePercentage(this float grossSum, float percentage)
        {
            return grossSum / (100 + percentage) * percentage;
        }

        public static float CalculateNetSum(this float grossSum, float percentage)
        {
            return grossSum/(1.0f + percentage/100.0f);
        }

        public static float CalculateGross(this float netSum, float percentage)
        {
            return netSum + netSum*(percentage/100.0f);
        }
    }
}
