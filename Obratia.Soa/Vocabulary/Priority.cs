/*
 * An integer-valued Field whose equality is based on the numeric value.
 */
using System;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    public class Priority : Field<int>
    {
        /// <summary>
        /// Returns a new Priority holding 0 on each read, so changing one instance does not affect
        /// later defaults.
        /// </summary>
        public static Priority DefaultPriority
        {
            get { return new Priority( 0 ); }
        }
        public Priority() : base() { }

        public Priority( int value ) : base( value ) { }

        /// <summary>
        /// Compares with int CompareTo. Two nulls are equal and a single null is not. Reading Value
        /// on an unset Priority throws, as Field&lt;int&gt; requires a value.
        /// </summary>
        public static bool operator ==( Priority a, Priority b )
        {
            if( (object)a == null && (object)b == null ) return true;
            if( (object)a == null || (object)b == null ) return false;
            return a.Value.CompareTo( b.Value ) == 0;
        }

        public static bool operator !=( Priority a, Priority b )
        {
            if( (object)a == null && (object)b == null ) return false;
            if( (object)a == null || (object)b == null ) return true;
            return !( a.Value.CompareTo( b.Value ) == 0 );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only another Priority goes through ==, and other objects use base Equals.
        /// </summary>
        public override bool Equals( object obj )
        {
            if( obj is Priority )
                return this == (Priority)obj;
            return base.Equals( obj );
        }
    }
}
