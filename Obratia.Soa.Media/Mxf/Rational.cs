namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// SMPTE 377M rational: two 32-bit integers, numerator then denominator.
    /// </summary>
    public struct Rational
    {
        int numerator;
        int denominator;

        public Rational(int numerator, int denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        public int Numerator { get { return numerator; } set { numerator = value; } }

        public int Denominator { get { return denominator; } set { denominator = value; } }
    }
}
