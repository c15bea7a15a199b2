using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Holds the tape being displayed on the pipeline view. Provides a top level object and children.
    /// </summary>
    public class TapeViewModel
    {
        private string name;
        private List<TapeViewModel> children;

        public TapeViewModel(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Children of the tape, not used for publish tape at this point.
        /// </summary>
        public List<TapeViewModel> Children
        {
            get
            {
                // Stays null until a list is assigned; callers must allow for a null value.
                return this.children;
            }
            set
            {
                this.children = value;
            }
        }
    }

    /// <summary>
    /// View model for a plugin. Populates the plugin view model if there is one.
    /// </summary>
    public class PluginPropertiesViewModel :BaseViewModel
    {
        private readonly DocumentModel documentModel;
        private BasePluginPropertiesViewModel properties;

        public PluginPropertiesViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
        }
        

        public BasePluginPropertiesViewModel Properties
        {
            get
            {
                if (this.properties == null)
                {
                    // Built once on first read and cached; later reads return the same instance
                    // even if the document's publish changes. May stay null when the publish is
                    // not Unique, so the next read retries.
                    this.properties = PluginPropertiesViewModels.GetViewModel(this.documentModel.Document.Publish);
                }

                return this.properties;

            }
        }
    }

    /// <summary>
    /// Collection of all plugin property view models. View models will be selected based on the identifier of the publish.
    /// </summary>
    public static class PluginPropertiesViewModels
    {
        private static List<Type> viewModelTypes;
        static PluginPropertiesViewModels()
        {
            Assembly source = Assembly.GetExecutingAssembly();

            // Scanned once per process when the class is first used; only classes in this assembly
            // that carry PublishIdAttribute directly are candidates, so a view model defined
            // elsewhere is never found.
            viewModelTypes = source.GetTypes().Where(types => types.IsDefined(typeof (PublishIdAttribute), inherit: false)).ToList(); 

        }
        public static BasePluginPropertiesViewModel GetViewModel(Publish settings)
        {
            BasePluginPropertiesViewModel viewModel = null;

            // A publish that is not Unique has no identifier to match on, so the result stays null
            // rather than falling back to the unknown view model.
            if (settings is Unique)
            {
                // Pairs each candidate type with its attribute so the match below can compare
                // identifiers and still return the type. AllowMultiple is false, so each type
                // contributes at most one pair.
                var attributeCollections = viewModelTypes.SelectMany(types => types.GetCustomAttributes<PublishIdAttribute>(), (types, attributes) => new { types, attributes } );

                // If two view models declare the same identifier, the first in assembly type order
                // wins and the other is never used.
                var viewModelType = attributeCollections.Where(a => a.attributes.Identifier == ((Unique)settings).Identifier).Select( a=> a.types).FirstOrDefault();

                if (viewModelType != null)
                {
                    // Needs a public constructor taking a single Publish; a matching type without
                    // one makes CreateInstance throw instead of falling back to the unknown view
                    // model.
                    viewModel = Activator.CreateInstance(viewModelType, settings) as BasePluginPropertiesViewModel;
                }
                else
                {
                    viewModel = new UnknownPluginPropertiesViewModel(settings);
                }
            }

            return viewModel;
        }

        /// <summary>
        /// Gets custom attributes for a given type and returns them for inspection.
        /// </summary>
        /// <typeparam name="TAttribute">Type of attribute to return.</typeparam>
        /// <param name="obj">Type to inspect.</param>
        /// <returns>List of attributes that are defined on the type.</returns>
        private static TAttribute[] GetCustomAttributes<TAttribute>(this Type obj) where TAttribute : Attribute
        {
            // Inherited attributes are not included, which matches PublishIdAttribute being
            // declared with Inherited set to false.
            object[] rawAttributes = obj.GetCustomAttributes(typeof(TAttribute), false);
            List<TAttribute> attributes = new List<TAttribute>();

            foreach (var rawAttribute in rawAttributes)
            {
                attributes.Add((TAttribute)rawAttribute);
            }

            return attributes.ToArray();
        }
    }

    /// <summary>
    /// Atritbute used to associate a connector type with a view model for a profile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited= false)]
    public class PublishIdAttribute : Attribute
    {
        /// <param name="publishId">Guid string of the publish (connector type) for a view model</param>
        public PublishIdAttribute(string publishId)
        {
            // The string must be a valid Guid format, otherwise the constructor throws and the
            // type scan in PluginPropertiesViewModels fails when it reads the attribute.
            this.Identifier = new Guid(publishId);
        }

        public Guid Identifier
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Base view model for all plugins.
    /// </summary>
    public abstract class BasePluginPropertiesViewModel : BaseViewModel
    {
        /// <summary>
        /// Construct using the settings to populate the properties.
        /// </summary>
        /// <param name="settings">Settings containing the information.</param>
        public BasePluginPropertiesViewModel(Publish settings)
        {
            this.Settings = settings;
        }

        /// <summary>
        /// Settings containing all information about the profile.
        /// </summary>
        protected Publish Settings
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a parameter given an identifier.
        /// </summary>
        /// <param name="parameterId">Identifier of the parameter to retrieve</param>
        /// <returns>Parameter if found or null if it cannot be found.</returns>
        protected Parameter GetParameter(Guid parameterId)
        {
            // Returns the first parameter with the identifier, so duplicates beyond the first are
            // ignored. Settings and its Parameters must not be null.
            return this.Settings.Parameters.FirstOrDefault(param => param.Identifier == parameterId); 
        }
    }

    /// <summary>
    /// View model to hold a Agility profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("6FA4D36E-891A-451b-9822-67BC68D6FD25")]
    public class AgilityPluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public AgilityPluginPropertiesViewModel(Publish settings) : base(settings)
        {
        }

        /// <summary>
        /// Domain of the Agility engine.
        /// </summary>
        public string Domain
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("C9AD692B-3569-4392-9C75-6F86BF769D6F"));
                Parameter parameter1 = this.GetParameter(new Guid("B80794D7-B310-47e7-88CF-F489B19F5D03"));

                string port = "Unknown";
                if (parameter != null && parameter1 != null)
                {
                    port = "http://" + parameter.ValueString + ":" + parameter1.ValueString;
                }
                return port;
            }
        }

        /// <summary>
        /// Agility profile name.
        /// </summary>
        public string JobProfile
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("15D62DC4-EA57-48dc-A2BE-0BE6E514FBB3"));

                string profileName = parameter == null ? "Unknown" : parameter.ValueString;

                return profileName;
            }
        }

        public string InputPath
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("0C0E9628-6ACA-4bf7-992A-5CA4DB0616C5"));

                string inputPath = parameter == null ? "Unknown" : parameter.ValueString;

                return inputPath;
            }
        }
    }

    /// <summary>
    /// View model to hold a Vantage profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("A8B42F2C-DD02-4551-9A93-E74E6A901480")]
    public class VantagePluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public VantagePluginPropertiesViewModel(Publish settings) : base(settings)
        {
        } 

        /// <summary>
        /// Domain of the Vantage engine to use.
        /// </summary>
        public string Domain
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("FDA54ED4-935A-46d4-AD35-D2D8F4A9BCF1"));
                Parameter parameter1 = this.GetParameter(new Guid("B8554445-0BBF-470e-A502-819823AB6E3C"));

                string port = "Unknown";
                if (parameter != null && parameter1 != null)
                {
                    port = "http://" + parameter.ValueString + ":" + parameter1.ValueString;
                }
                return port;   
            }
        }
        /// <summary>
        /// Name of the viantage workflow.
        /// </summary>
        public string Workflow
        {
            get
            {
                Parameter parameter =this.GetParameter(new Guid("65995C6A-205A-4b8e-9778-79DDCEE0BFF5"));

                // Uses the parameter's Description rather than ValueString, unlike the other
                // properties in this class.
                string workflow = parameter == null ? "Unknown" : parameter.Description;

                return workflow;
            }
        }

        public string InputPath
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("16B36A86-8F1B-4af8-B4C9-767A64223A44"));

                string inputPath = parameter == null ? "Unknown" : parameter.ValueString;

                return inputPath;
            }
        }
    }
    /// <summary>
    /// View model to hold a Copy File profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("F839E720-E79B-47ad-B2AB-25C23AABD0AA")]
    public class CopyFilePluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public CopyFilePluginPropertiesViewModel(Publish settings) : base(settings)
        {
        } 
 
        /// <summary>
        /// Path of the output file.
        /// </summary>
        public string OutputPath
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("C87E30E5-7EA6-4ffc-81E6-00B19366BC31"));
                string path = parameter == null ? "Unknown" : parameter.ValueString;

                return path;
            }
        }

        /// <summary>
        /// What should happen when the output file already exists. Valid values include: "Replace existing file", "Make unique file name", or "Don't copy the file".
        /// </summary>
        public string FileAlreadyExistsAction
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("EE4D8BF9-F936-42af-9079-46A18BEDF3D4"));

                string action = "Unknown";

                if (parameter != null)
                {
                    // The value is unboxed as int, so it must be a boxed Int32; any other stored
                    // type throws. An integer outside 0 to 2 leaves the text "Unknown".
                    switch ((int)parameter.Value)
                    {
                    case 0:
                        action = "Replace existing file";
                        break;
                    case 1:
                        action = "Make unique file name";
                        break;
                    case 2:
                        action = "Don't copy the file";
                        break;
                    }
                }

                return action;
            }
        }
        /// <summary>
        /// Determines whether we'll append date and time to the name of the file.
        /// </summary>
        public string AppendDateAndTime
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("2EE85C98-F9FF-4b96-B21D-DFC2FD8464BE"));

                string action = parameter == null ? "Unknown" : parameter.ValueString;

                return action;
            }
        }
    }

    /// <summary>
    /// View model to hold a FlipFactory profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("DF1801E8-9BAF-43f7-9DEA-23635A25413A")]
    public class FlipFactoryPluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public FlipFactoryPluginPropertiesViewModel(Publish settings) : base(settings)
        {
        }

        /// <summary>
        /// FlipFactory address containing the port number.
        /// </summary>
        public string Address
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("313ECE18-5AEF-4a7b-BF46-0E11665F942B"));

                string address = parameter == null ? "Unknown" : parameter.ValueString;

                return address;
            }
        }
        
        /// <summary>
        /// Account used to communicate to FlipFactory.
        /// </summary>
        public string AccountName
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("BAAAC4CE-1F78-4eb0-9DB9-8192E406B340"));

                string accountName = parameter == null ? "Unknown" : parameter.ValueString;

                return accountName;
            }
        }
 
        /// <summary>
        /// Name of the factory used in FlipFactory.
        /// </summary>
        public string FactoryName
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("EA4BC55B-22F3-4c48-BA43-A372D01EFDE9"));

                string factoryName = parameter == null ? "Unknown" : parameter.ValueString;

                return factoryName;
            }
        }
        /// <summary>
        /// Name of the file format used in FlipFactory.
        /// </summary>
        public string FileFormat
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("A03DFAA9-9148-4bfc-819D-B39866913E4B"));

                string fileFormat = parameter == null ? "Unknown" : parameter.ValueString;

                return fileFormat;
            }
        }
    }

    /// <summary>
    /// View model to hold a Spots profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("DBB87198-C4F4-4158-8CE2-AC483DB5CF82")]
    public class SpotsPluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public SpotsPluginPropertiesViewModel(Publish settings) : base(settings)
        {
        }

        /// <summary>
        /// Format of the Spots, SD, 1080i, or 720p.
        /// </summary>
        public string Format
        {
            get
            {
                string profileFormat = "Unknown";

                Parameter sdParameter = this.GetParameter(new Guid("2196A05E-652B-4127-9C4B-2CEEAA0ABCBB"));
                Parameter i1080Parameter = this.GetParameter(new Guid("B7F571ED-DB00-4443-AA97-F813511B8D1E"));
                Parameter i720Parameter = this.GetParameter(new Guid("168D1AE4-984F-4952-92B5-C24A1ABD067B"));
                
                // Checked in order SD, 1080i, 720p, so if several flags are true the first wins;
                // none true or none present gives "Unknown". Each value must be a boxed bool or
                // the cast throws.
                if (sdParameter != null && (bool)sdParameter.Value)    
                {
                    profileFormat = "SD";
                }
                else if (i1080Parameter != null && (bool)i1080Parameter.Value)    
                {
                    profileFormat = "1080i";
                }
                else if (i720Parameter != null && (bool)i720Parameter.Value)       
                {
                    profileFormat = "720p";
                }

                return profileFormat;
            }
        }

        public string Destination
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("1A399BE4-84E6-44b4-8089-A57284684B2C"));

                string destination = parameter == null ? "Unknown" : parameter.ValueString;

                return destination;
            }        
        }

    }

    /// <summary>
    /// View model to hold a SideCarXml profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("C22A641E-DA5F-49d2-B662-19BE9F927D62")]
    public class SideCarXmlPluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public SideCarXmlPluginPropertiesViewModel(Publish settings) : base(settings)
        {
        }
        
        /// <summary>
        /// Option describing when the SideCarXml will be generated on the input clip.
        /// </summary>
        public string PublishOn
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("E2301593-4C4A-4e2e-8F82-18FA53427694"));

                string pipelineType = string.Empty;
                // A missing parameter is treated the same as false, so this never reads "Unknown";
                // the value must be a boxed bool when present.
                if (parameter != null && (bool)parameter.Value)
                {
                    pipelineType = "File creation";
                }
                else
                {
                    pipelineType = "File completion";
                }
                return pipelineType;
            }
        }

        /// <summary>
        /// Folder the SideCarXml will be generated into.
        /// </summary>
        public string Destination
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("D58FF2E5-802D-4e2f-93A0-0424E02A2BED"));

                string destination = parameter== null ? "Unknown" : parameter.ValueString;

                return destination;
            }
        }
    }

    /// <summary>
    /// View model to hold a Avid Mxf Copy File profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("4AA0AA9F-FBBD-43fe-9C5E-9E342D9633AC")]
    public class AvidMxfCopyFilePluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public AvidMxfCopyFilePluginPropertiesViewModel(Publish settings) : base(settings)
        {
        } 
 
        /// <summary>
        /// Path of the output AAF file.
        /// </summary>
        public string AafFilePath
        {
            get
            {
                // Shares the parameter identifier with the Copy File output path, so both views
                // read the same stored value.
                Parameter parameter = this.GetParameter(new Guid("C87E30E5-7EA6-4ffc-81E6-00B19366BC31"));
                string path = parameter == null ? "Unknown" : parameter.ValueString;

                return path;
            }
        }

        /// <summary>
        /// Path of the output Mxf file.
        /// </summary>
        public string MxfFilePath
        {
            get
            {
                Parameter parameter = this.GetParameter(new Guid("E6499B74-9780-4b66-83A1-4EA24FB36FDC"));
                string path = parameter == null ? "Unknown" : parameter.ValueString;

                return path;
            }
        }
        /// <summary>
        /// What should happen when the output file already exists. Valid values include: "Replace existing file", "Make new file name unique", or "Don't copy the file".
        /// </summary>
        public string FileAlreadyExists
        {
            get
            {
                // Shares the parameter identifier with the Copy File file-exists action.
                Parameter parameter = this.GetParameter(new Guid("EE4D8BF9-F936-42af-9079-46A18BEDF3D4"));
                string action = "Unknown";
                if (parameter != null)
                {
                    // Same mapping as the Copy File view model except case 1 reads "Make new file
                    // name unique". The value must be a boxed Int32; an integer outside 0 to 2
                    // leaves "Unknown".
                    switch ((int)parameter.Value)
                    {
                    case 0:
                        action = "Replace existing file";
                        break;
                    case 1:
                        action = "Make new file name unique";
                        break;
                    case 2:
                        action = "Don't copy the file";
                        break;
                    }
                }
                return action;
            }
        }
        /// <summary>
        /// Determines whether we'll append date and time to the name of the file.
        /// </summary>
        public string AppendDateAndTime
        {
            get
            {
                // Shares the parameter identifier with the Copy File append setting; the raw
                // ValueString is shown unchanged.
                Parameter parameter = this.GetParameter(new Guid("2EE85C98-F9FF-4b96-B21D-DFC2FD8464BE"));
                string action = parameter == null ? "Unknown" : parameter.ValueString;
                return action;
            }
        }
    }

    /// <summary>
    /// View model to hold a Transmit profile. Properties of interest have been captured and put into public
    /// properties which are easier to use in controls.
    /// </summary>
    [PublishId("6516698D-2914-47ca-B444-D55F0904AC9E")]
    public class TransmitPluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public TransmitPluginPropertiesViewModel(Publish settings) : base(settings)
        {
        }

        /// <summary>
        /// Hostname and port for the transmit service.
        /// </summary>
        public string Address
        {
            get
            {
                // Shares the parameter identifier with the FlipFactory address.
                Parameter parameter = this.GetParameter(new Guid("313ECE18-5AEF-4a7b-BF46-0E11665F942B"));

                string address = parameter == null ? "Unknown" : parameter.ValueString;

                return address;
            }
        }
    }

    /// <summary>
    /// View model to hold a unknown property type. Used as a default if the plugin type cannot be determined.
    /// </summary>
    public class UnknownPluginPropertiesViewModel : BasePluginPropertiesViewModel
    {
        /// <summary>
        /// Construct the view model and populate it with the settings.
        /// </summary>
        /// <param name="settings">Settings information.</param>
        public UnknownPluginPropertiesViewModel(Publish settings) : base(settings)
        {
        } 
        /// <summary>
        /// Gets all parameters for the profile.
        /// </summary>
        public IEnumerable<Parameter> Parameters
        {
            get 
            {
                // Exposes the raw parameter list, since no identifiers are known for an
                // unrecognised publish.
                return this.Settings.Parameters;
            }
        }
    }

    /// <summary>
    /// Data sent to validators for cannot add clip operations.
    /// </summary> 
    public class CannotAddClipArgs
    {
        /// <summary>
        /// Construct cannot add clip args with a reason.
        /// </summary>
        /// <param name="reason">Reason data cannot be dragged.</param>
        public CannotAddClipArgs(string reason)
        {
            this.Reason = reason;
        }

        /// <summary>
        /// Gets the reason data could not be dragged.
        /// </summary>
        public string Reason
        {
            get;
            private set;
        }
    }
}
