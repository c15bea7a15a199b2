/*
 * Turns a clip's XML title into a list of display elements and keeps that list in step with the
 * clip. The list is parsed on the first read of Title. It is reparsed and re-announced whenever
 * the clip reports a change to Title, TokenizedTitle or LegacyTitle. The information visibility
 * and border follow TokenizedTitle.HasUniqueTokens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// View Model class for handling changes in the internals of the translator.
    /// Parses the current requested title and sets calls back to notify the UI
    /// to update.
    /// </summary>
    public class ClipTitleViewModel : BaseViewModel
    {
        private ClipBase clipBase;
        private IEnumerable<ClipTitleElementViewModel> cachedTitle = null;

        public ClipTitleViewModel(ClipBase clipBase) 
        {
            this.clipBase = clipBase;
            this.clipBase.PropertyChanged += OnClipBasePropertyChanged;
        }

        public IEnumerable<ClipTitleElementViewModel> Title 
        { 
            get 
            {
                if (this.cachedTitle == null)
                {
                    this.cachedTitle = this.ParseTitle();
                }
                return this.cachedTitle;
            } 
        }

        public Visibility InformationVisibility
        {
            get
            {
                var tokenizedTitle = this.clipBase.TokenizedTitle;
                // Shown, with the 2-unit border below, when there is no tokenized title or its
                // tokens are not unique; hidden when they are unique.
                return tokenizedTitle != null && tokenizedTitle.HasUniqueTokens ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Thickness InformationBorderThickness
        {
            get
            {
                var tokenizedTitle = this.clipBase.TokenizedTitle;
                return tokenizedTitle != null && tokenizedTitle.HasUniqueTokens ? new Thickness(0.0) : new Thickness(2.0);
            }
        }

        private IEnumerable<ClipTitleElementViewModel> ParseTitle()
        {
            IEnumerable<ClipTitleElementViewModel> result = null;

            try 
            {
                // Null or malformed XML, or a root with no child element, throws before the Select
                // and ends in the catch.
                XDocument doc = XDocument.Parse(this.clipBase.Title);
                // Takes the children of the root's first child element: for <r><t><Literal
                // Value="A_"/><Essence/></t></r> it yields a literal A_ and a token named Essence.
                // The Select is deferred, so a failure inside it, such as a Literal without Value,
                // surfaces when Title is enumerated rather than in this try. Each enumeration also
                // builds new element objects.
                result = doc.Elements().First().Elements().First().Elements().Select(e => {
                    return e.Name.LocalName == "Literal" ? 
                        new ClipTitleElementViewModel(e.Attribute("Value").Value, true) : new ClipTitleElementViewModel(e.Name.LocalName, false);
                });
            } 
            catch (Exception) 
            {
                // Should never happen, but just in case there is a problem with the 
                // XML we'll just display everything in the title as Literal.
                result = new List<ClipTitleElementViewModel>() { new ClipTitleElementViewModel(this.clipBase.Title, true) };
            }

            return result;
        }

        private void OnClipBasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other clip properties leave the cached title untouched.
            if (e.PropertyName == "Title" || e.PropertyName == "TokenizedTitle" || e.PropertyName == "LegacyTitle")
            {
                this.RecacheTitle();
            }
        }

        private void RecacheTitle()
        {
            this.cachedTitle = this.ParseTitle();
            this.OnPropertyChanged("Title");
            this.OnPropertyChanged("InformationVisibility");
            this.OnPropertyChanged("InformationBorderThickness");
        }
    }
}
