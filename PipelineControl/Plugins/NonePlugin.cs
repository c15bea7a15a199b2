/*
 * A MEF-exported IPipelineControlPlugin that does nothing. It has the empty Guid as ID, accepts
 * every pipeline version, ignores published events, and offers no settings, settings editor or
 * custom metadata. Apart from its name and version, only SmallIcon does real work: it turns a
 * bitmap resource into a WPF brush.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel.Composition;
using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using System.Xml.Linq;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
	//-------------------------------------------------------------------------------------------------------
	//	NonePlugin
	//		This is plugin is used when no transcode plugins are registered in the system.
	//-------------------------------------------------------------------------------------------------------
	[Export(typeof(IPipelineControlPlugin))]
	class NonePlugin : IPipelineControlPlugin, IDisposable
	{
		#region Fields
		private readonly List<XDocument>		emptyMetadata					=   new List<XDocument>();
		private readonly string					pluginName						=	"None";
		private readonly Version				version							=	new Version(2, 0, 0);
		#endregion // Fields


		#region Properties

		public Guid ID
		{
			// Guid.Empty is the identity this plugin reports.
			get { return Guid.Empty; }
		}

		/// <summary>
		/// Returns true whatever version is passed in.
		/// </summary>
		public bool CanExecute(Version pipelineVersion) { return (true); }

		public void PublishEvent (EngineEventArgs args)
		{
			// Do nothing
		}

		/// <summary>
		/// Builds a new brush on every read. The GDI handle from GetHbitmap is released in the
		/// finally block, even if conversion throws, after WPF has copied it into a BitmapSource.
		/// The using statement disposes the Bitmap.
		/// </summary>
		public System.Windows.Media.Brush SmallIcon
		{
			get
			{
                using (Bitmap bitmap = Resources.NonePluginIcon)
                {
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                                IntPtr.Zero,
                                                Int32Rect.Empty,
                                                BitmapSizeOptions.FromEmptyOptions());
                        return new ImageBrush(source);
                    }
                    finally
                    {
                        Obratia.Soa.Interop.Gdi32.DeleteObject(hBitmap);
                    }
                }
			}
		}

        /// <summary>
        /// Returns null rather than an editor element, whatever settings are passed in.
        /// </summary>
        public FrameworkElement GetSettingsEditor(Publish settings)
        {
            return null;
        }

        public List<Label> CustomMetadata { get { return null; } }
        /// <summary>
        /// Always reads null, and any value that is assigned is discarded.
        /// </summary>
        public Publish Settings             { get { return null; } set { } }

		public string	Name				{ get { return pluginName; } }

		public Version Version				{ get { return version; } }
		#endregion // Properties


		#region Methods
        /// <summary>
        /// Empty, because the plugin holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
		#endregion // Methods
	}
}
