#region Using directives.

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

#endregion // Using directives.

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  ///   View model for editing file name tokens per se on the destinations dialog.
  ///   It does not maintain a reference to a model, but rather yields a value through
  ///   its <see cref="FileTokenString" /> property.
  /// </summary>
  public class FileNameTokensViewModel : BaseViewModel
  {
    #region Construction

    /// <summary>
    ///   Instantiates a new instance of the <see cref="FileNameTokensViewModel" />  class.
    /// </summary>
    public FileNameTokensViewModel()
    {
      // Starts from the tokens stored in the options; on failure the empty field default stays in
      // place.
      TokensDocument td = DocumentFromXmlString(MainModel.OptionsModel.FileNameTokens);
      if (td != null)
      {
        TokensDocument = td;
      }
    }

    #endregion Construction

    #region Public Properties

    /// <summary>
    ///   Gets or sets the tokens document.
    /// </summary>
    public TokensDocument TokensDocument
    {
      get { return tokensDocument; }
      set
      {
        if (tokensDocument != value)
        {
          // Unlike the options view model, this keeps the given instance without cloning, so later
          // edits to it show here.
          tokensDocument = value;
          OnPropertyChanged("TokensDocument");
          OnPropertyChanged("TokensDocument.Tokens");
          OnPropertyChanged("InformationVisibility");
          OnPropertyChanged("InformationBorderThickness");
        }
      }
    }

    /// <summary>
    ///   Gets information visibility.
    /// </summary>
    public Visibility InformationVisibility
    {
      get { return tokensDocument.HasUniqueTokens ? Visibility.Collapsed : Visibility.Visible; }
    }

    /// <summary>
    ///   Gets information border thickness.
    /// </summary>
    public Thickness InformationBorderThickness
    {
      get { return tokensDocument.HasUniqueTokens ? new Thickness(0) : new Thickness(4); }
    }

    /// <summary>
    ///   Gets tokens available to user for insertion into the file name.
    /// </summary>
    public IEnumerable<Token> TokenChoices
    {
      get { return Obratia.Soa.Application.Tokens.TokenChoices.Choices; }
    }

    /// <summary>
    ///   Gets or sets the token string.
    /// </summary>
    public string FileTokenString
    {
      // The string is always produced from the current document rather than stored.
      get { return TokensDocument.ToXml(); }
      set
      {
        // Comparing with the serialized current document skips work when the bound text is
        // unchanged.
        string valStr = TokensDocument != null ? TokensDocument.ToXml() : string.Empty;
        if (valStr != value)
        {
          // validate the from the model
          XDocument doc = null;
          try
          {
            // Parsing first filters out text that is not well-formed XML; such input is silently
            // ignored and the old document kept.
            doc = XDocument.Parse(value);
          }
          catch (Exception)
          {
          }

          if (doc != null)
          {
            // it was valid xml, so hook it on up.
            TokensDocument td = DocumentFromXmlString(value);
            if (td != null)
            {
              // Only a string that deserializes into a TokensDocument replaces the current
              // document.
              TokensDocument = td;
              OnPropertyChanged("Tokens");
            }
          }
        }
        // Raised even when the value was rejected, so the bound text snaps back to the serialized
        // current document.
        OnPropertyChanged("FileTokenString");
        OnPropertyChanged("InformationVisibility");
        OnPropertyChanged("InformationBorderThickness");
      }
    }

    /// <summary>
    ///   Gets command command to add token.
    /// </summary>
    public ICommand InsertToken
    {
      get
      {
        if (insertToken == null)
        {
          insertToken = new RelayCommand(param => OnInsertToken(param as Type));
        }
        return insertToken;
      }
    }

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    ///   Handle's the InsertToken command, inserting a new instance of the
    ///   passed type at the end of the token collection.
    /// </summary>
    private void OnInsertToken(Type tokenType)
    {
      var token = Token.CreateToken(tokenType);
      if (token != null)
      {
        TokensDocument.Tokens.Add(token);
        OnPropertyChanged("TokensDocument");
        OnPropertyChanged("TokensDocument.Tokens");
        OnPropertyChanged("InformationVisibility");
        OnPropertyChanged("InformationBorderThickness");
        // Raised last so the XML text is rebuilt after the token was added.
        OnPropertyChanged("FileTokenString");
      }
    }

    /// <summary>
    ///   Instantiates a <see cref="TokensDocument" /> from an xml string.
    /// </summary>
    /// <param name="xmlString">Xml string to deserialize.</param>
    /// <returns>Document, null if failed to deserialize.</returns>
    private TokensDocument DocumentFromXmlString(string xmlString)
    {
      TokensDocument td = null;
      try
      {
        // Exceptions are traced and turned into a null result for the caller to test.
        td = Document.Deserialize(typeof (TokensDocument), xmlString) as TokensDocument;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLineIf(PipelineControl.TraceError,
          string.Format("Failed to deserialize tokens document string: {0}", xmlString));
        System.Diagnostics.Trace.WriteLineIf(PipelineControl.TraceError, ex.Message);
        System.Diagnostics.Trace.WriteLineIf(PipelineControl.TraceError, ex.StackTrace);
      }
      return td;
    }

    #endregion Private Methods

    #region Fields

    /// <summary>
    ///   Insert token.
    /// </summary>
    private ICommand insertToken;

    /// <summary>
    ///   Tokens document.
    /// </summary>
    private TokensDocument tokensDocument = new TokensDocument();

    #endregion Fields
  }
}
