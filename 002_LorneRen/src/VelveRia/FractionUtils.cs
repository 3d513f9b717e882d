namespace VelveRia
{
    public static class FractionUtils
    {
        /// <summary>
        /// Divides both terms by their greatest common divisor, e.g. 1920:1080 gives 16:9.
        /// </summary>
        public static (int numerator, int denominator) Reduce(int numerator, int denominator)
        {
            int a = numerator, b = denominator;
            while (b != 0) (a, b) = (b, a % b);
            return (numerator / a, denominator / a);
        }
    }
}
