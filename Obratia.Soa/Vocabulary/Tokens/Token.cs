/*
 * Gives each token class its list of TokenFormat choices by reading attributes on TokenFormat enum
 * members. On first use, a TokenFormatProviderService singleton scans this assembly and builds one
 * TokenFormatProvider for each Token subclass. Each provider keeps the TokenFormat members whose
 * TokenType attribute names exactly that class. A Token constructor asks the service for its
 * provider unless one is passed, wraps each format in a FriendlyTokenFormat and selects the first.
 * Token's Format string carries the selection through XML by its friendly display name, which
 * FriendlyTokenFormat reads lazily from attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Reflection;

namespace Obratia.Soa.Vocabulary.Tokens
{
    #region Token Attributes

    /// <summary>
    /// Derives from XmlEnumAttribute, so the name given here serves both as the XML enum name and
    /// as the friendly display text. FormatString is kept alongside it.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    public class TokenFormatStringAttribute : XmlEnumAttribute
    {
        private string formatString = string.Empty;

        public TokenFormatStringAttribute( string name, string formatString )
            : base( name )
        {
            this.formatString = formatString;
        }

        public string FormatString
        {
            get
            {
                return formatString;
            }
        }
    }

    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false, Inherited = false )]
    public class TokenFormatToolTipAttribute : Attribute
    {
        private string tooltip = string.Empty;

        public TokenFormatToolTipAttribute( string tooltip )
        {
            this.tooltip = tooltip;
        }

        public string ToolTip
        {
            get
            {
                return tooltip;
            }
        }
    }

    /// <summary>
    /// Several of these may sit on one TokenFormat member, so one format can appear in the lists of
    /// several token types.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = true, Inherited = false )]
    public class TokenTypeAttribute : Attribute
    {
        private Type tokenType;

        public TokenTypeAttribute( Type tokenType )
        {
            this.tokenType = tokenType;
        }

        public Type TokenType
        {
            get
            {
                return tokenType;
            }
        }
    }

    /// <summary>
    /// Marks token classes whose presence alone makes TokensDocument.HasUniqueTokens true.
    /// Subclasses do not inherit the mark.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = false )]
    public class UniqueTokenValueAttribute : Attribute
    {
    }

    #endregion

    #region Token Format Provider

    /// <summary>
    /// Collects the TokenFormat members tagged for T once, at construction. The list order follows
    /// the order in which reflection returns the enum's fields.
    /// </summary>
    public class TokenFormatProvider<T> : ITokenFormatProvider
        where T : Token
    {
        private List<TokenFormat> formats;

        public TokenFormatProvider()
        {
            formats = GetFormatsForTokenType( typeof( T ) );
        }

        public Type TokenType
        {
            get
            {
                return typeof( T );
            }
        }

        /// <summary>
        /// Only exact type matches count, so a subclass of a token type does not receive its base's
        /// formats.
        /// </summary>
        private List<TokenFormat> GetFormatsForTokenType( Type tokenType )
        {
            List<TokenFormat> tokenFormats = new List<TokenFormat>();
            FieldInfo[] fi = typeof( TokenFormat ).GetFields();

            foreach( FieldInfo f in fi )
            {
                object[] tokenTypeAttributes = f.GetCustomAttributes( typeof( TokenTypeAttribute ), false );
                if( tokenTypeAttributes != null && tokenTypeAttributes.Length > 0 )
                {
                    foreach( TokenTypeAttribute tokenTypeAttribute in tokenTypeAttributes )
                    {
                        if( tokenTypeAttribute != null && tokenTypeAttribute.TokenType == tokenType )
                        {
                            // Recovers the enum member by parsing the field's own name.
                            TokenFormat format = (TokenFormat)Enum.Parse( typeof( TokenFormat ), f.Name );
                            tokenFormats.Add( format );
                        }
                    }
                }
            }

            return tokenFormats;
        }

        public IEnumerable<TokenFormat> Formats
        {
            get
            {
                return formats;
            }
        }
    }

    #endregion

    #region Friendly Format

    /// <summary>
    /// Wraps one TokenFormat with display text and a tooltip, read from its attributes on first
    /// request and cached afterwards.
    /// </summary>
    public class FriendlyTokenFormat
    {
        private TokenFormat tokenFormat;
        private string friendlyDisplay;
        private string tooltip;

        internal FriendlyTokenFormat( TokenFormat tokenFormat )
        {
            this.tokenFormat = tokenFormat;
        }

        public TokenFormat Format
        {
            get
            {
                return tokenFormat;
            }
        }

        public string FriendlyDisplay
        {
            get
            {
                // Falls back to the enum member name when the member has no
                // TokenFormatStringAttribute.
                if( friendlyDisplay == null )
                {
                    TokenFormatStringAttribute tfs = GetAttributeForTokenFormat<TokenFormatStringAttribute>();
                    if( tfs != null )
                    {
                        friendlyDisplay = tfs.Name;
                    }
                    else
                    {
                        friendlyDisplay = Format.ToString();
                    }
                }
                return friendlyDisplay;
            }
        }

        public string ToolTip
        {
            get
            {
                // A missing tooltip attribute is cached as an empty string, so the attribute
                // lookup is not repeated.
                if( tooltip == null )
                {
                    TokenFormatToolTipAttribute tft = GetAttributeForTokenFormat<TokenFormatToolTipAttribute>();
                    if( tft != null )
                    {
                        tooltip = tft.ToolTip;
                    }
                    else
                    {
                        tooltip = string.Empty;
                    }
                }
                return tooltip;
            }
        }

        /// <summary>
        /// Maps the enum value back to its field and returns the first attribute of type T, or
        /// null. The format must be a defined TokenFormat member, because Enum.GetName returns null
        /// otherwise and GetField then throws.
        /// </summary>
        private T GetAttributeForTokenFormat<T>()
            where T : Attribute
        {
            T attr = null;

            string value = Enum.GetName( typeof( TokenFormat ), tokenFormat );
            FieldInfo field = typeof( TokenFormat ).GetField( value );

            object[] fieldAttribs = field.GetCustomAttributes( typeof( T ), false );
            if( fieldAttribs != null && fieldAttribs.Length > 0 )
            {
                attr = (T)fieldAttribs[0];
            }

            return attr;
        }
    }

    #endregion

    #region Token Format Provider Service

    /// <summary>
    /// A process-wide registry from token type to provider, filled eagerly when the class is first
    /// touched. Building the providers reflects only over TokenFormat and constructs no Token, so
    /// Token constructors can call Instance without recursion.
    /// </summary>
    public class TokenFormatProviderService
    {
        private static readonly TokenFormatProviderService instance = new TokenFormatProviderService();
        private readonly Dictionary<Type, ITokenFormatProvider> formatProviders = new Dictionary<Type, ITokenFormatProvider>();

        private TokenFormatProviderService()
        {
            SetupFormatProviders();
        }

        public static TokenFormatProviderService Instance
        {
            get
            {
                return instance;
            }
        }

        public ITokenFormatProvider GetProvider( Type type )
        {
            // Types that are not registered, including Token subclasses outside this assembly, get
            // a new Literal provider on each call.
            ITokenFormatProvider tokenFormatProvider = new TokenFormatProvider<Literal>();
            if( formatProviders.ContainsKey( type ) )
            {
                tokenFormatProvider = formatProviders[type];
            }
            return tokenFormatProvider;
        }

        private void SetupFormatProviders()
        {
            // Only the assembly that holds this code is scanned.
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            Type[] types = currentAssembly.GetTypes();

            foreach ( Type t in types )
            {
                // Every subclass, abstract ones included, gets a provider bound to its own type
                // through MakeGenericType.
                if ( t.IsSubclassOf( typeof( Token ) ) )
                {
                    Type innerType = t;
                    Type tokenFormatType = typeof( TokenFormatProvider<> );
                    Type boundTokenFormatType = tokenFormatType.MakeGenericType( new Type[] { innerType } );
                    formatProviders.Add( t, Activator.CreateInstance( boundTokenFormatType ) as ITokenFormatProvider );
                }
            }
        }
    }

    #endregion

    #region Token Base Class

    [Serializable]
    [SoaVocabularyObject]
    public abstract class Token : Element
    {
        private ITokenFormatProvider formatProvider;
        private List<FriendlyTokenFormat> friendlyFormats;
        private FriendlyTokenFormat selectedFriendlyFormat;

        public Token() : this(null) { }

        private string value = string.Empty;

        /// <summary>
        /// A null provider is looked up by the runtime type, so each subclass gets its own formats.
        /// The friendly list is then built and its first entry selected.
        /// </summary>
        public Token( ITokenFormatProvider formatProvider )
        {
            if( formatProvider == null )
            {
                formatProvider = TokenFormatProviderService.Instance.GetProvider( GetType() );
            }
            this.formatProvider = formatProvider;
            SetupFriendlyFormats();
        }

        #region Private Methods

        void SetupFriendlyFormats()
        {
            friendlyFormats = new List<FriendlyTokenFormat>();
            foreach( TokenFormat format in formatProvider.Formats )
            {
                friendlyFormats.Add( new FriendlyTokenFormat( format ) );
            }
            // A type with no tagged formats leaves SelectedFormat null, so Format reads as null.
            if( friendlyFormats.Count > 0 )
            {
                SelectedFormat = friendlyFormats[0];
            }
            OnPropertyChanged( "Formats" );
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts as an empty string, and the setter raises a notification only on an actual
        /// change.
        /// </summary>
        [XmlAttribute( "Value" )]
        public string Value
        {
            get { return value; }
            set 
            {
                if( this.value != value )
                {
                    this.value = value;
                    OnPropertyChanged( "Value" );
                }
            }
        }

        /// <summary>
        /// Defaults to the class name, which FlattenTokens upper-cases. FilenameBase overrides it.
        /// </summary>
        [XmlIgnore]
        public virtual string Name
        {
            get
            {
                return GetType().Name;
            }
        }

        [XmlIgnore]
        public virtual string ToolTipString
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Serializes the selection as its friendly display text. The setter finds the text by an
        /// exact, case-sensitive match. Empty or unknown text is ignored and the current selection
        /// is kept, which after construction is the first format.
        /// </summary>
        [XmlAttribute( AttributeName = "Format" )]
        public string Format
        {
            get
            {
                string s = null;
                if( SelectedFormat != null )
                {
                    s = SelectedFormat.FriendlyDisplay;
                }     
                return s;
            }
            set
            {
                if( !string.IsNullOrEmpty( value ) )
                {
                    FriendlyTokenFormat format = Formats.FirstOrDefault( ( f ) => f.FriendlyDisplay == value );
                    if( format != null )
                    {
                        SelectedFormat = format;
                    }
                }
            }
        }

        [XmlIgnore]
        public FriendlyTokenFormat SelectedFormat
        {
            get
            {
                return selectedFriendlyFormat;
            }
            set
            {
                // Notifies both SelectedFormat and Format, because Format is derived from the
                // selection.
                if( selectedFriendlyFormat != value )
                {
                    selectedFriendlyFormat = value;
                    OnPropertyChanged( "SelectedFormat" );
                    OnPropertyChanged( "Format" );
                }
            }
        }

        [XmlIgnore]
        public IEnumerable<FriendlyTokenFormat> Formats
        {
            get
            {
                return friendlyFormats;
            }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns null for types not derived from Token. Otherwise the type needs a public
        /// parameterless constructor for Activator.
        /// </summary>
        public static Token CreateToken( Type tokenType )
        {
            Token token = null;
            if( typeof( Token ).IsAssignableFrom( tokenType ) )
            {
                token = Activator.CreateInstance( tokenType ) as Token;
            }
            return token;
        }

        #endregion
    }

    #endregion
}
