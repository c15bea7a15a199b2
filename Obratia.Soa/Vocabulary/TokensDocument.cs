/*
 * Holds an ordered list of tokens and reports changes to it as one Tokens property change. Setting
 * the collection hooks its CollectionChanged event. That handler hooks the PropertyChanged event
 * of each added token and unhooks removed ones. As a result, replacing the list, adding or
 * removing tokens, and editing tokens added through the collection all raise Tokens.
 * HasUniqueTokens and FlattenTokens read the list, and Feature supplies a license descriptor built
 * lazily.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using Obratia.Soa.Vocabulary.Tokens;
using System.Xml.Schema;

namespace Obratia.Soa.Vocabulary.Tokens
{
    [XmlRoot( "Tokens", Namespace = "urn:obratia.net:soa:core" )]
    public class TokensDocument : Document, ILicensable
    {
        private ObservableCollection<Token> tokens;
        private Feature feature;

        public TokensDocument()
        {
            // Assigns through the property instead of the field, so the new collection's
            // CollectionChanged is hooked.
            Tokens = new ObservableCollection<Token>();
        }

        /// <summary>
        /// Lists every concrete token type that XmlSerializer may read or write in this array. A
        /// new Token subclass must be added here before it can be serialized.
        /// </summary>
        [XmlArrayItem( typeof( Counter ) )]
        [XmlArrayItem( typeof( MarkOut ) )]
        [XmlArrayItem( typeof( Pipeline ) )]
        [XmlArrayItem( typeof( MarkIn ) )]
        [XmlArrayItem( typeof( Tape ) )]
        [XmlArrayItem( typeof( External ) )]
        [XmlArrayItem( typeof( Codec ) )]
        [XmlArrayItem( typeof( Date ) )]
        [XmlArrayItem( typeof( Literal ) )]
        [XmlArrayItem( typeof( Time ) )]
        [XmlArrayItem( typeof( Framerate ) )]
        [XmlArrayItem( typeof( Variable ) )]
        [XmlArrayItem( typeof( FilenameBase ) )]
        public ObservableCollection<Token> Tokens
        {
            get { return tokens; }
            set 
            {
                // Reassigning the same instance returns early, so the handler is not added twice.
                if( tokens == value ) return;
                tokens = value;
                OnPropertyChanged( "Tokens" );
                // A null collection is allowed and left unhooked.
                if( tokens == null ) return;
                tokens.CollectionChanged += new NotifyCollectionChangedEventHandler( tokens_CollectionChanged );
            }
        }

        void tokens_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            OnPropertyChanged( "Tokens" );
            
            if( e.NewItems != null )
            {
                foreach( Token token in e.NewItems )
                {
                    token.PropertyChanged += new PropertyChangedEventHandler( token_PropertyChanged );
                }
            }

            if( e.OldItems != null )
            {
                foreach( Token token in e.OldItems )
                {
                    token.PropertyChanged -= new PropertyChangedEventHandler( token_PropertyChanged );
                }
            }
        }

        void token_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            OnPropertyChanged( "Tokens" );
        }

        /// <summary>
        /// True when any token's class carries UniqueTokenValueAttribute, or when both a Time and a
        /// Date token are present. For example, Date, Literal, Time gives true, while Date and
        /// Literal alone gives false.
        /// </summary>
        [XmlIgnore]
        public bool HasUniqueTokens
        {
            get 
            {
                bool hasUniqueTokens = false;
                bool hasTime = false;
                bool hasDate = false;
                foreach( Token t in this.Tokens )
                {
                    if( t is Time )
                    {
                        hasTime = true;
                    }
                    if( t is Date )
                    {
                        hasDate = true;
                    }
                    // The attribute is looked up without inheritance, so only classes marked
                    // directly count.
                    object[] attrs = t.GetType().GetCustomAttributes( typeof( UniqueTokenValueAttribute ), false );
                    if( attrs != null && attrs.Length > 0 )
                    {
                        hasUniqueTokens = true;
                        // The first marked token settles the result, so the loop stops there.
                        break;        
                    }
                }

                if( !hasUniqueTokens && hasTime && hasDate )
                {
                    hasUniqueTokens = true;
                }

                return hasUniqueTokens;
            }
        }

        /// <summary>
        /// Literals contribute their Value and other tokens their upper-cased Name. Each piece gets
        /// one trailing space unless it already ends with one, and the ends of the result are
        /// trimmed. For example, FilenameBase, a Literal of "_v", then Date gives "BASE NAME _v
        /// DATE".
        /// </summary>
        public string FlattenTokens()
        {
            StringBuilder sb = new StringBuilder();
            if( this.Tokens != null )
            {
                foreach( Token token in this.Tokens )
                {
                    string value = string.Empty;
                    if( token is Literal )
                    {
                        value = token.Value;
                    }
                    else
                    {
                        value = token.Name.ToUpper();
                    }
                    if( !value.EndsWith( " " ) )
                    {
                        value += " ";
                    }
                    sb.Append( value );
                }
            }
            return sb.ToString().Trim();
        }

        [XmlElement( Namespace = "urn:obratia.net:soa:core" )]
        public Feature Feature
        {
            // Built on first read from the TokensDocument feature constant with the Inoperable
            // restriction. Assigning null makes the next read build a fresh default.
            get 
            {
                if( feature != null ) return feature;
                feature = new Feature( Constants.Features.TokensDocument, "TokensDocument", LicenseRestriction.Inoperable );
                return feature;  
            }
            set { feature = value; }
        }
    }
}
