using System.Collections.Generic;
using System.Linq;
using Obratia.Soa.Vocabulary.Tokens;
namespace Obratia.Soa.Application.Tokens
{
    /// <summary>
    /// Provides a collection of useable Token choices.
    /// </summary>
    public static class TokenChoices
    {
        #region Fields
        /// <summary>
        /// Holds collection of Token choices.
        /// </summary>
        private static readonly List<Token> choices;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes static members of the <see cref="TokenChoices"/> class. 
        /// </summary>
        static TokenChoices()
        {
            // Filled once per AppDomain on first use, so every caller shares the same token
            // instances.
            choices = new List<Token>();
            //Use Reflection to instantiate every concrete Token type in Vocabulary
            System.Reflection.Assembly assem = typeof(Token).Assembly;
            //Get Token types
            List<System.Type> tokenTypes = (from type in assem.GetTypes()
                    where typeof(Token).IsAssignableFrom(type)
                    && type != typeof(Token) &&
                    type != typeof(Variable) &&
                    type != typeof(FilenameBase) &&
                    type != typeof(Literal)
                    select type).ToList();
            //loop through each type and instantiate
            foreach (System.Type tokenType in tokenTypes)
            {
                // Every type that passes the filter must be creatable through Token.CreateToken; a
                // type that fails here makes the whole static class unusable.
                Token token = Token.CreateToken(tokenType);
                choices.Add(token);
            }

        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets the a collection of token choices.
        /// </summary>
        public static IEnumerable<Token> Choices
        {
            // The list is returned as-is, so a caller that casts it back can change the shared
            // choices.
            get { return choices; }
        }
        #endregion Properties
    }
}
