/*
 * A Function base class that holds only a Guid identifier, with one subclass per catalog function
 * whose constructor passes that function's fixed Guid. The subclasses hold no evaluation logic and
 * differ from each other only by that identifier.
 */
using System;

namespace Obratia.Soa.Function
{
    /// <summary>
    /// A function of the Compute action's catalog, known by its identifier.
    /// </summary>
    public abstract class Function
    {
        /// <summary>
        /// The identifier is set once by the constructor and has no setter, so a function's
        /// identity never changes.
        /// </summary>
        private Guid identifier;

        protected Function( Guid identifier )
        {
            this.identifier = identifier;
        }

        public Guid Identifier
        {
            get { return identifier; }
        }
    }

    /// <summary>
    /// Each instance builds its Guid anew, so two Sum objects hold equal identifiers. Function does
    /// not override Equals, so compare Identifier values rather than the objects themselves.
    /// </summary>
    public class Sum : Function
    {
        public Sum() : base( new Guid( "2579C602-BF38-418D-9F41-3524ACFA1E33" ) ) { }
    }

    public class Difference : Function
    {
        public Difference() : base( new Guid( "DE2D4B30-737A-4B81-92C5-D0FE1C3F0748" ) ) { }
    }

    public class Multiply : Function
    {
        public Multiply() : base( new Guid( "3B097DAA-388F-447F-B5A3-0B71CAF2C52F" ) ) { }
    }

    public class Divide : Function
    {
        public Divide() : base( new Guid( "0EC9FA08-61D2-4FFC-9532-F07CE3702D6C" ) ) { }
    }

    public class Min : Function
    {
        public Min() : base( new Guid( "4ED84AE9-6006-4B59-8DA0-6D7E03C7482A" ) ) { }
    }

    public class Max : Function
    {
        public Max() : base( new Guid( "47430CFD-B59E-49DC-B37C-F0191F99ACD3" ) ) { }
    }

    public class Concat : Function
    {
        public Concat() : base( new Guid( "723CD4C5-34B5-472B-A992-6A84C5AD8C47" ) ) { }
    }

    public class Cast : Function
    {
        public Cast() : base( new Guid( "469790A4-857E-418F-93B6-299484D999EF" ) ) { }
    }

    public class Substring : Function
    {
        public Substring() : base( new Guid( "4A1D496F-7482-46BA-BE8E-41B08609CBF2" ) ) { }
    }

    public class SubstringCharacter : Function
    {
        public SubstringCharacter() : base( new Guid( "9C80F437-9D91-4C72-8DE8-10D9B4B70B7F" ) ) { }
    }
}
