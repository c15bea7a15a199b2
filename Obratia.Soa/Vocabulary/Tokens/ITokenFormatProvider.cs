/*
 * Supplies, as an enumerable, the token formats that a type offers.
 */
namespace Obratia.Soa.Vocabulary.Tokens {
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    public interface ITokenFormatProvider {
        IEnumerable<TokenFormat> Formats { get; }
    }
}
