using System;
using System.Collections.Generic;

namespace Obratia.Soa.Collections
{
    /// <summary>
    /// Compare two byte arrays
    /// </summary>
    public class DataComparer : Comparer<byte[]>
    {
        /// <summary>
        /// Compares two byte arrays by: Length, with null being first in order, and order being least to greatest.
        /// </summary>
        /// <returns>a negative value when x is less than y, 0 when x equal to y, and a positive value when x is bigger than y</returns>
        public override int Compare(byte[] x, byte[] y)
        {
            // Null sorts before any array, including an empty one.
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null && y != null)
            {
                return Int32.MinValue;
            }
            else if (x != null && y == null)
            {
                return Int32.MaxValue;
            }

    		// Length decides first, so {9} sorts before {0, 0}. Lengths are non-negative, so the
    		// difference cannot overflow.
    		if(( x.Length - y.Length ) != 0)
    			return x.Length - y.Length;

    		// Equal lengths compare byte by byte as unsigned values, each difference lying in
    		// -255..255.
    		for(int i = 0; i < x.Length; i++)
    			if((x[i] - y[i]) != 0)
    				return x[i] - y[i];

    		return 0;
        }


    }
}
