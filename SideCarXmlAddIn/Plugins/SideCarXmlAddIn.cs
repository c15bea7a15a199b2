using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using System.Xml;
using System.Text;
using System.Xml.Serialization;

using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
	/// <summary>
	///   Plugin that writes the labels of a clip to a side-car XML file.
	/// </summary>
	/// 
	/// <threadsafety static="true" instance="false" />
	[Export( typeof( IPipelineControlPlugin ) )]
	public class SideCarXmlAddIn : IPipelineControlPlugin, IDisposable
	{
		#region Private Fields
		private ImageBrush smallIcon;
        private readonly String pluginName = "Side Car Xml Plugin";
		private readonly List<Label> customMetadata = new List<Label>();
		private Publish settings = new Publish();
		private readonly Version version = new Version( 2, 0, 0 );		
		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="SideCarXmlAddIn"/> class.
		/// </summary>
		public SideCarXmlAddIn()
		{
			// Load the SmallIcon image located in Resources
			System.Drawing.Bitmap bm = Resources.SideCarXmlIcon;
			BitmapSource bs = global::System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap( bm.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions() );
			smallIcon = new ImageBrush( bs );

			// Freeze the ImageBrush to ensure that it doesn't change and allow us to return the ImageBrush via the SmallIcon
			// property in this class
			smallIcon.Freeze();

			this.InitializeSettings();
		}

		/// <summary>
		/// Dispose only suppresses finalization; there is nothing else to release.
		/// </summary>
		~SideCarXmlAddIn()
		{
			Dispose();
		}

		private void InitializeSettings()
		{
            settings.Identifier = Publish.SideCarXml;
			foreach( var param in DefaultParameters.Parameters )
				settings.Parameters.Add( param );
		}

		#endregion Construction

		#region IPipelineControlPlugin Members

		/// <summary>
		/// Always returns Obratia.Soa.Application.Pipeline.Vocabulary.Publish.SideCarXml
		/// </summary>
		/// <value>The ID.</value>
		public Guid ID
		{
			get { return Publish.SideCarXml; }
		}

		/// <summary>
		/// Every pipeline version is accepted.
		/// </summary>
		public bool CanExecute( Version pipelineVersion )
		{
			return true;
		}

		public void PublishEvent( EngineEventArgs args )
		{
			// Only clip events that wrap writer events are handled. Anything else leaves
			// writerArgs null, so both type tests below fail.
			VocabularyClipEventArgs clipArgs = args as VocabularyClipEventArgs;
			WriterEventArgs writerArgs = null;
			if ( clipArgs != null )
				writerArgs = clipArgs.EngineEventArgs as WriterEventArgs;

			// Exactly one of open or close publishes. PublishOnCreation true writes when the
			// output is opened, false when it is closed. && binds tighter than ||.
			if ( //Publish on open events:
				 writerArgs is WriterOpenEventArgs && (Boolean)settings[ParameterIDs.PublishOnCreation].Value
			     || //Publish on close events:
				 writerArgs is WriterCloseEventArgs && !(Boolean)settings[ParameterIDs.PublishOnCreation].Value)					             
            {
                LabelDocument doc = new LabelDocument();
				doc.Labels = clipArgs.ClipBase.Labels;

                // An empty destination means beside the output. For C:\out\clip.mxf the file is
                // C:\out\clip.xml; with D:\labels set it is D:\labels\clip.xml.
                String destination = settings[ParameterIDs.DestinationFilePath].Value as String;
                if (destination == null || destination == "")
                    destination = Path.GetDirectoryName(clipArgs.Path);

                // CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(destination))
                    Directory.CreateDirectory(destination);

                // An existing file with this name is overwritten.
                XmlWriter writer = new XmlTextWriter(Path.Combine(destination,Path.ChangeExtension(Path.GetFileName(clipArgs.Path), "xml")), Encoding.UTF8);

                doc.Serialize();
                doc.Serialize(writer);
                writer.Close();
			}
		}

		#endregion IPipelineControlPlugin Members
        #region INamedPlugin Members

        /// <summary>
        /// Returns a list of custom metadata elements
        /// </summary>
		/// <value>The custom metadata.</value>
		public List<Label> CustomMetadata
		{
			get { return this.customMetadata; }
		}

		/// <summary>
		/// An object that identifies the plugin when displayed in the UI
		/// </summary>
		/// <value>The small icon.</value>
		public Brush SmallIcon
		{
			get { return this.smallIcon; }
		}

		/// <summary>
		/// Returns a view containing the plugin's parameters.
		/// </summary>
		/// <param name="settings">The job settings.</param>
		/// <returns></returns>
		public FrameworkElement GetSettingsEditor( Publish settings )
		{
			// The view model edits the Publish passed in, which need not be this plugin's own
			// settings.
			SideCarXmlAddInViewModel viewModel = new SideCarXmlAddInViewModel( settings );
            return new SideCarXmlAddInView() { DataContext = viewModel };
		}

		/// <summary>
		/// Sets or gets general settings, valid for any job. 
		/// </summary>
		/// <value>The settings.</value>
		public Publish Settings
		{
			get { return settings; }
			// A null assignment is ignored, so settings never becomes null.
			set { if( ( value != null ) ) settings = value; }
		}

		/// <summary>
		/// Returns the name of the plugin, as displayed in the UI
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return pluginName; }
		}

		/// <summary>
		/// The version of the plugin.
		/// </summary>
		/// <value>The version.</value>
		public Version Version
		{
			get { return version; }
		}

		#endregion INamedPlugin Members

		#region IDisposable Members

		public void Dispose()
		{
			GC.SuppressFinalize( this );
		}

		#endregion IDisposable Members

	}

	#region Doc Classes

    /// <summary>
    /// 	A document that serializes its list of labels.
    /// </summary>
    [XmlRoot("Labels", Namespace = "urn:obratia.net:soa:core")]
    public class LabelDocument : Document
    {
        public LabelDocument()
            : base()
        {
        }

        /// <summary>
        /// Each label is written as a Label element directly under the Labels root, with no wrapper
        /// element.
        /// </summary>
        List<Label> labels;

        [XmlElement("Label", Namespace = "urn:obratia.net:soa:core")]
        public List<Label> Labels
        {
            get { return labels; }
            set { labels = value; }
        }

        // Serialize is overridden to declare the core namespace for all elements.
        public override void Serialize(XmlWriter writer)
        {
            Type type = this.GetType();
            // The default namespace puts elements without their own namespace into the core
            // namespace.
            XmlSerializer serializer = new XmlSerializer(type, "urn:obratia.net:soa:core");
            serializer.Serialize(writer, this);
        }
    } 
	#endregion Doc Classes

	#region Things Used For Source-side Metadata

	/// <summary>
	/// Elements are equal only when both have a uuid attribute with the same value, compared
	/// case-sensitively. An element without a uuid equals nothing, not even itself, and hashes to
	/// 0.
	/// </summary>
	class LabelComparer : IEqualityComparer<XElement>
	{
		public bool Equals( XElement x, XElement y )
		{
			if( x.Attribute( "uuid" ) == null || y.Attribute( "uuid" ) == null )
				return false;

			return x.Attribute( "uuid" ).Value.Equals( y.Attribute( "uuid" ).Value );
		}

		public int GetHashCode( XElement x )
		{
			if( x.Attribute( "uuid" ) == null )
				return 0;

			return ( x.Attribute( "uuid" ).Value.GetHashCode() );
		}
	}
	#endregion Things Used For Source-side Metadata
}
