/*
 * Backs the license page of the options model with status texts read from MainModel's license
 * state. It also offers an ImportLicense command that activates a license file. After a successful
 * import, the command tells every open trigger document to refresh its calendar properties and
 * then refreshes its own two texts. A failed import is traced and reported in a message box.
 * CanSave is always true, and validation always returns an empty error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
	public class LicenseOptionsViewModel : OptionsViewModel
	{
		private ICommand importLicense;

		public LicenseOptionsViewModel(OptionsModel optionsModel)
			: base(optionsModel)
		{
		}

		public string StatusText
		{
			get
			{
				string statusText = "This machine is not licensed.";
				if (MainModel.IsLicensed)
				{
					statusText = "This machine is licensed.";
				}

				return statusText;
			}
		}

		public string ActivePoliciesText
		{
			get
			{
				string activePoliciesText = string.Empty;
				if (MainModel.IsLicensed)
				{
					var policies = MainModel.PipelineLicense.Policies;
					var sb = new StringBuilder();
					sb.AppendLine("Active policies:");
					// Each policy is written on its own bulleted line under the heading line.
					policies.ForEach(p => sb.AppendLine(string.Format("• {0}", p.Name)));
					activePoliciesText = sb.ToString();
				}

				return activePoliciesText;
			}
		}

		public ICommand ImportLicense
		{
			get
			{
				if (this.importLicense == null)
				{
					// The command is created on first access and then reused, and its parameter is
					// cast to the license file path.
					this.importLicense = new RelayCommand(
					licensePath => this.OnImportLicense(licensePath as string));
				}
				return this.importLicense;
			}
		}

		private void OnImportLicense(string licensePath)
		{
			try
			{
				MainModel.ActivateLicense(licensePath);

				var app = App.Current as App;
				// DefaultIfEmpty(null) produces a single null entry when no trigger documents are
				// open, and the null check in the loop skips it.
				var triggerViewModels = app.MainWindowViewModel.DocumentViewModels.OfType<TriggerDocumentViewModel>().DefaultIfEmpty(null);
				foreach (var triggerViewModel in triggerViewModels)
				{
					if (triggerViewModel != null)
					{
						triggerViewModel.OnPropertyChanged("CalendarLicensed");
						triggerViewModel.OnPropertyChanged("EnableCalendarControls");
					}
				}

				this.OnPropertyChanged("StatusText");
				this.OnPropertyChanged("ActivePoliciesText");
			}
			catch (Exception x)
			{
				Trace.WriteLineIf(PipelineControl.TraceError, x);
				// The message box is owned by the first active window, or by the main window if no
				// window is active.
				Window parent = System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsActive).DefaultIfEmpty(System.Windows.Application.Current.MainWindow).First();
				
				string message;
				// Known exception messages are mapped to friendly text, and any other message is
				// shown unchanged.
				if (x.Message == "InvalidSignature" || x.Message == "UnrecognizedSignatory")
				{
					message = "The license contains an invalid signature.";	
				}
				else if (x.Message == "Expiration")
				{
					message = "The license has expired.";
				}
				else
				{
					message = x.Message;
				}
				Controls.MessageBox.Show(parent, message, String.Format("Error importing {0}", Path.GetFileName(licensePath)), MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		public override bool CanSave
		{
			get
			{
				return true;
			}
		}

		public override string Error
		{
			get
			{
				return string.Empty;
			}
		}

		public override string this[string columnName]
		{
			get
			{
				return string.Empty;
			}
		}
	}
}
