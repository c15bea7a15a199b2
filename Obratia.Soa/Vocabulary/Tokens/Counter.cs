/*
 * A token type marked UniqueTokenValue, so its presence makes HasUniqueTokens true.
 */
namespace Obratia.Soa.Vocabulary.Tokens
{
    [UniqueTokenValue]
    public class Counter : Token
    {
        public Counter() : this(null) { }

        public Counter( ITokenFormatProvider formatProvider ) : base( formatProvider ) { }
    }
}
