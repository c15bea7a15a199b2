/*
 * Backs the settings panel by reading and writing Parameter values on a Publish settings object
 * supplied by the caller. The two publish toggles are opposite views of one Boolean parameter. The
 * destination path goes through a helper that appends a copied default when the settings lack it.
 * Choosing a folder only raises the base view-model's display-dialog request, and the chosen path
 * comes back through the DestinationFilePath binding.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    public class SideCarXmlAddInViewModel : BaseViewModel, INotifyPropertyChanged
    {
        #region Private Fields
        private Publish settings;
        private ICommand chooseFolder;
        #endregion Private Fields

        #region Construction
        public SideCarXmlAddInViewModel( Publish settings )
        {
            if( settings == null )
                throw new ArgumentNullException( "settings" );
            this.settings = settings;

            OnPropertyChanged( new PropertyChangedEventArgs( "PublishOnCompletion" ) );
            OnPropertyChanged( new PropertyChangedEventArgs( "PublishOnCreation" ) );
        }

        ~SideCarXmlAddInViewModel()
        {
        }
        #endregion Construction

        #region Public Properties
        #region ChooseDestinationFolder

        public ICommand ChooseDestinationFolder
        {
            get
            {
                // Created lazily and cached, so every read of the binding gets the same command
                // instance.
                if( chooseFolder == null )
                    chooseFolder = new RelayCommand( ( param ) => OnChooseFolder() );

                return chooseFolder;
            }
        }
        #endregion ChooseDestinationFolder
        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// Passes no info; the view's dialog handler ignores it and starts from the text already in
        /// its path box.
        /// </summary>
        private void OnChooseFolder()
        {
            FireDisplayDialog( null );
        }
        #endregion Private Methods

        #region XmlString

        public String DestinationFilePath
        {
            get
            {
                Parameter setting = GetSettingsParameter( ParameterIDs.DestinationFilePath );
                // Yields null when the stored value is not a String.
                String value = setting.Value as String;
                return value;
            }

            set
            {
                Parameter setting = GetSettingsParameter( ParameterIDs.DestinationFilePath );

                // Check for null parameter, and unchanged value
                if( setting != null && ( String )setting.Value != value )
                {
                    // Reached only when the parameter exists and the text differs. For example,
                    // typing C:\out over an empty value stores it and raises one change notice,
                    // while retyping the same text raises none.
                    setting.Value = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "DestinationFilePath" ) );
                }
            }
        }
        #endregion XmlString

        #region Common for all Plugins
        /// <summary>
        /// Finds a parameter by id. If the settings lack it, a copy of the matching default is
        /// appended to them, so later lookups find it there and edits leave the default alone.
        /// Any exception during the search counts as not found.
        /// </summary>
        private Parameter GetSettingsParameter( Guid paramID )
        {
            Parameter param = null;
            try { param = settings.Parameters.FirstOrDefault( ( parameter ) => parameter.Identifier == paramID ); }
            catch { }
            if( param == null )
            {
                ReadOnlyCollection<Parameter> parameters = DefaultParameters.Parameters;
                param = parameters.SingleOrDefault( ( parameter ) => parameter.Identifier == paramID );
                if( param != null )
                    param = new Parameter( param.Name, param.Identifier, param.ValueType ) { Value = param.Value };
                settings.Parameters.Add( param );
            }
            return param;
        }

        public Boolean PublishOnCompletion
        {
            // Completion is the inverse of creation: checking completion stores false, which
            // selects the writer's close-event publishing path.
            get { return !( Boolean )this.settings[ParameterIDs.PublishOnCreation].Value; }
            set { this.settings[ParameterIDs.PublishOnCreation].Value = !value; }
        }

        public Boolean PublishOnCreation
        {
            // Indexes the settings by id directly, unlike DestinationFilePath, so it relies on the
            // parameter already being present.
            get { return ( Boolean )this.settings[ParameterIDs.PublishOnCreation].Value; }
            set { this.settings[ParameterIDs.PublishOnCreation].Value = value; }
        }
        #endregion Common for all plugins
    }
}
