#region Using directives.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

#endregion // Using directives.

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  ///   View model for file name tokens on the options dialog. Provides
  ///   and validates properties for editing a subset of the application's
  ///   options which provide support for file name tokens.
  /// </summary>
  public class FileNameTokensOptionsViewModel : OptionsViewModel
  {
    #region Construction

    /// <summary>
    ///   Instantiates a new instance of the <see cref="FileNameTokensOptionsViewModel" /> class.
    /// </summary>
    /// <param name="optionsModel">
    ///   Bound model that provides access to application options.
    /// </param>
    public FileNameTokensOptionsViewModel(OptionsModel optionsModel)
      : base(optionsModel)
    {
      // A string that fails to deserialize is traced and dropped, leaving the empty document
      // created by the field initializer so the uniqueness properties never see null.
      try
      {
        // The same options string that FileTokenString exposes is parsed here once; later edits to
        // that string do not rebuild this document.
        TokensDocument td = Document.Deserialize(typeof (TokensDocument), optionsModel.FileNameTokens) as TokensDocument;
        if (td != null)
        {
          TokensDocument = td;
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLineIf(PipelineControl.TraceError,
          string.Format("Failed to deserialize tokens document string: {0}", optionsModel.FileNameTokens));
        Trace.WriteLineIf(PipelineControl.TraceError, ex.Message);
        Trace.WriteLineIf(PipelineControl.TraceError, ex.StackTrace);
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
          // Stores a clone, so later changes made by the caller to the passed document do not
          // reach this view model; a null value would throw here.
          tokensDocument = value.Clone() as TokensDocument;
          OnPropertyChanged("TokensDocument");
          // Raised as a dotted name as well so bindings on the nested collection refresh after the
          // document is swapped.
          OnPropertyChanged("TokensDocument.Tokens");
          // Both warning properties depend on HasUniqueTokens of the new document, so they are
          // re-raised with it.
          OnPropertyChanged("InformationVisibility");
          OnPropertyChanged("InformationBorderThickness");
        }
      }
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
      // Reads and writes the raw options string directly, independent of the parsed TokensDocument
      // held by this view model.
      get { return OptionsModel.FileNameTokens; }
      set
      {
        if (OptionsModel.FileNameTokens != value)
        {
          OptionsModel.FileNameTokens = value;
          OnPropertyChanged("FileTokenString");
          OnPropertyChanged("InformationVisibility");
          OnPropertyChanged("InformationBorderThickness");
        }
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

    /// <summary>
    ///   Handle's the InsertToken command, inserting a new instance of the
    ///   passed type at the end of the token collection.
    /// </summary>
    private void OnInsertToken(Type tokenType)
    {
      // A type for which CreateToken yields null is ignored and raises no notifications.
      var token = Token.CreateToken(tokenType);
      if (token != null)
      {
        // Tokens are always appended; there is no insertion point.
        TokensDocument.Tokens.Add(token);
        OnPropertyChanged("TokensDocument");
        OnPropertyChanged("TokensDocument.Tokens");
        OnPropertyChanged("FileTokenString");
        OnPropertyChanged("InformationVisibility");
        OnPropertyChanged("InformationBorderThickness");
      }
    }

    /// <summary>
    ///   Gets information visibility.
    /// </summary>
    public Visibility InformationVisibility
    {
      // The warning is shown whenever the tokens may not give unique file names, and collapsed
      // otherwise.
      get { return tokensDocument.HasUniqueTokens ? Visibility.Collapsed : Visibility.Visible; }
    }

    /// <summary>
    ///   Gets information border thickness.
    /// </summary>
    public Thickness InformationBorderThickness
    {
      // A 4-unit border accompanies the visible warning; zero when hidden so no space is reserved.
      get { return tokensDocument.HasUniqueTokens ? new Thickness(0) : new Thickness(4); }
    }

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    ///   Change validation.
    /// </summary>
    /// <returns> Error message. </returns>
    private string ValidateFileNameTokens()
    {
      // Always returns an empty message, so Error is always empty and CanSave is always true.
      string message = "";
      return message;
    }

    #endregion Private Methods

    #region IDataErrorInfo

    /// <summary>
    ///   Can save.
    /// </summary>
    public override bool CanSave
    {
      // Error is already trimmed, so the extra Trim only guards the empty check.
      get { return string.IsNullOrEmpty(Error.Trim()); }
    }

    /// <summary>
    ///   Gets the message that explains any validation errors for this object.
    /// </summary>
    public override string Error
    {
      get
      {
        // AppendLine adds a newline even for an empty message; the final Trim removes it so an
        // empty result means no errors.
        var errorMessages = new System.Text.StringBuilder();
        errorMessages.AppendLine(ValidateFileNameTokens());
        return errorMessages.ToString().Trim();
      }
    }

    /// <summary>
    ///   Validation.
    /// </summary>
    /// <param name="columnName"> Column name. </param>
    /// <returns> Validation information. </returns>
    public override string this[string columnName]
    {
      get
      {
        string result = string.Empty;

        if (columnName == "FileTokenString")
        {
          result = ValidateFileNameTokens();
          // Error is re-raised on each validation of FileTokenString so a bound summary stays in
          // step with the field.
          OnPropertyChanged("Error");
        }
        // Runs on every lookup so command CanExecute states, such as saving, are re-evaluated.
        CommandManager.InvalidateRequerySuggested();
        return result;
      }
    }

    #endregion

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
