/*
 * Exposes application settings as properties over the shared Settings.Default object. Every getter
 * reads it and every setter writes it directly, so no values are cached here and all instances see
 * the same data. Changes persist only when Save is called, and Reload discards unsaved edits. Only
 * DefaultScheduleClipDuration and SecureConfigurationPassword raise PropertyChanged; other setters
 * change values silently, so bindings to them do not refresh when code changes them.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Messaging;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using System.ComponentModel;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Model
{
	public class OptionsModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Because Settings.Default is shared, creating an instance reloads stored values and drops
		/// any unsaved changes made through another instance.
		/// </summary>
		public OptionsModel()
		{
			Settings.Default.Reload();
		}

		public string DefaultClipName
		{
			get { return Settings.Default.DefaultClipName; }
			set { Settings.Default.DefaultClipName = value; }
		}

		public int Preroll
		{
			get { return Settings.Default.Preroll; }
			set { Settings.Default.Preroll = value; }
		}

		public int Postroll
		{
			get { return Settings.Default.Postroll; }
			set { Settings.Default.Postroll = value; }
		}

		public bool AutoEjectTape
		{
			get { return Settings.Default.AutoEjectTape; }
			set { Settings.Default.AutoEjectTape = value; }
		}

		public bool IgnoreLostFrames
		{
			get { return Settings.Default.IgnoreLostFrames; }
			set { Settings.Default.IgnoreLostFrames = value; }
		}

		public bool LiteralDuration
		{
			get { return Settings.Default.LiteralDuration; }
			set { Settings.Default.LiteralDuration = value; }
		}

		public bool OnlyCaptureServoLockFrames
		{
			get { return Settings.Default.OnlyCaptureServoLockFrames; }
			set { Settings.Default.OnlyCaptureServoLockFrames = value; }
		}

		public bool IgnoreLostFramesOnPlayout
		{
			get { return Settings.Default.IgnoreLostFramesOnPlayout; }
			set { Settings.Default.IgnoreLostFramesOnPlayout = value; }
		}

		public bool AlertBitstreamErrors
		{
			get { return Settings.Default.AlertBitstreamErrors; }
			set { Settings.Default.AlertBitstreamErrors = value; }
		}

		public TimeSpan DefaultScheduleClipDuration
		{
			get { return Settings.Default.DefaultScheduleClipDuration; }
			set 
			{ 
				Settings.Default.DefaultScheduleClipDuration = value;
				// Raised after the value is stored, so handlers that read the property see the new
				// duration.
				this.OnPropertyChanged (new PropertyChangedEventArgs ("DefaultScheduleClipDuration"));
			}
		}

		public FileOptions FileOptions
		{
			// Stored as an int and cast both ways. An int with no matching enum member still casts
			// without error.
			get { return (FileOptions)Settings.Default.FileOptions; }
			set { Settings.Default.FileOptions = (int)value; }
		}

		public uint FrameQueue
		{
			get { return Settings.Default.FrameQueue; }
			set { Settings.Default.FrameQueue = value; }
		}

		public int PlayoutFrameOffset
		{
			get { return Settings.Default.PlayoutFrameOffset; }
			set { Settings.Default.PlayoutFrameOffset = value; }
		}

		public int PrerollSkip
		{
			get { return Settings.Default.PrerollSkip; }
			set { Settings.Default.PrerollSkip = value; }
		}

		public int CaptureFrameOffset
		{
			get { return Settings.Default.CaptureFrameOffset; }
			set { Settings.Default.CaptureFrameOffset = value; }
		}

		public int HistorySize
		{
			get { return Settings.Default.HistorySize; }
			set { Settings.Default.HistorySize = value; }
		}

		public UpdateCheckInterval UpdateCheckInterval
		{
			get { return Settings.Default.UpdateCheckInterval; }
			set { Settings.Default.UpdateCheckInterval = value; }
		}

		public DateTime LastUpdateCheck
		{
			get { return Settings.Default.LastUpdateCheck; }
			set { Settings.Default.LastUpdateCheck = value; }
		}

		public bool UseBonjour
		{
			get { return Settings.Default.UseBonjour; }
			set { Settings.Default.UseBonjour = value; }
		}

		/// <summary>
		/// Derived from the password and has no stored setting of its own, so its change notice is
		/// raised by the password setter.
		/// </summary>
		public bool SecureConfiguration
		{
			get { return this.SecureConfigurationPassword != ""; }
		}

		public string SecureConfigurationPassword
		{
			get { return Settings.Default.SecureConfigurationPassword; }
			set 
			{ 
				Settings.Default.SecureConfigurationPassword = value;

				// Both notices are raised because SecureConfiguration depends on the password
				// value.
				this.OnPropertyChanged (new PropertyChangedEventArgs ("SecureConfiguration"));
				this.OnPropertyChanged (new PropertyChangedEventArgs ("SecureConfigurationPassword"));
			}
		}

		public string StaticPipelineList
		{
			get { return Settings.Default.StaticPipelineList; }
			set { Settings.Default.StaticPipelineList = value; }
		}

		public string DefaultInterfaceId
		{
			get { return Settings.Default.DefaultInterfaceId; }
			set { Settings.Default.DefaultInterfaceId = value; }
		}

		public ushort WebServicePort
		{
			get { return Settings.Default.WebServicePort; }
			set { Settings.Default.WebServicePort = value; }
		}

		public bool WebServiceEnabled
		{
			get { return Settings.Default.WebServiceEnabled; }
			set { Settings.Default.WebServiceEnabled = value; }
		}

		public string DefaultContainerStoragePath
		{
			get { return Settings.Default.DefaultContainerStoragePath; }
			set { Settings.Default.DefaultContainerStoragePath = value; }
		}

		public string FileNameTokens
		{
			get { return Settings.Default.FileNameTokens; }
			set { Settings.Default.FileNameTokens = value; }
		}

		public void Save()
		{
			// Persists every current value at once, including those set without change
			// notification.
			Settings.Default.Save();
		}

		public void Reload()
		{
			Settings.Default.Reload();
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(PropertyChangedEventArgs args)
		{ 
			// Copied to a local first so a handler removed between the null check and the call
			// cannot cause a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler == null)
			{
				return;
			}
			else
			{
				handler (this, args); 
			}
		}

		#endregion
	}
}
