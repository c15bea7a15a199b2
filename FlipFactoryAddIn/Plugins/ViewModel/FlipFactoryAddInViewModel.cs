/*
 * Backs the FlipFactory plugin's settings screen and writes every choice back into the shared
 * Publish settings. It lists the discovered services, and picking one resets the lists and starts
 * a worker thread that stores the service's IP:Port, requests getAccounts and builds a new
 * protocol view model. Each HTTP response arrives on a callback thread and is parsed as XML, and
 * its collection view is built on the services view's dispatcher. Changing the account sends a
 * getUser request that fills the factory list, and changing the factory only updates settings.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using Obratia.Soa.Vocabulary;

#endregion

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
	/// <summary>
	/// Read-only pairing of a value with the name shown for it; only code in this assembly can
	/// create one.
	/// </summary>
	public class FlipFactoryOptionViewModel<T>
	{
		T value;
		string friendlyName;

		internal FlipFactoryOptionViewModel(T value, string friendlyName)
		{
			this.value = value;
			this.friendlyName = friendlyName;
		}

		public T Value
		{
			get { return this.value; }
		}

		public string FriendlyName
		{
			get { return this.friendlyName; }
		}

	}

	public class FlipFactoryAddInViewModel : INotifyPropertyChanged
	{
		#region Members
		private Obratia.Soa.Application.Pipeline.Vocabulary.Publish settings;
		private DisposableCollectionView accounts;
		private DisposableCollectionView factories;
		private DisposableCollectionView flipFactoryServices;
		private FlipFactoryProtocolViewModel flipFactoryProtocolViewModel;
		private ICommand refreshCommand;
		private string fileLocation;

		#endregion

		#region ctor
		public FlipFactoryAddInViewModel(Obratia.Soa.Application.Pipeline.Vocabulary.Publish settings)
		{
			if (settings == null)
				throw (new ArgumentNullException("settings"));

			this.settings = settings;

			// Starts an asynchronous account request for the stored address before any service is
			// selected; OnGetAccounts handles the response.
			GetAccounts(settings[ParameterIDs.Address].ValueString);

            ObservableCollection<FlipFactoryServiceViewModel> sourceCollection = new ObservableCollection<FlipFactoryServiceViewModel>();
            this.flipFactoryServices = new DisposableCollectionView(sourceCollection);
            
			foreach(FlipFactoryService flipFactoryService in FlipFactoryAddIn.flipFactoryServiceBrowser.FlipFactories)
			{
                sourceCollection.Add(new FlipFactoryServiceViewModel(flipFactoryService));
			}

			FlipFactoryAddIn.flipFactoryServiceBrowser.FlipFactories.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(FlipFactories_CollectionChanged);

			// Registered before the preselection below, so moving to the stored service raises
			// flipFactoryServices_CurrentChanged and repopulates everything for it.
			this.flipFactoryServices.CurrentChanged += new EventHandler(flipFactoryServices_CurrentChanged);

			// The stored Address is matched as IP:Port text: a service with IPAddress host and
			// Port 80 matches only the string host:80.
			FlipFactoryServiceViewModel item = sourceCollection.Where<FlipFactoryServiceViewModel>(f => this.Address.Equals(f.IPAddress + ":" + f.Port)).FirstOrDefault<FlipFactoryServiceViewModel>();

			if (item != null)
			{
				this.flipFactoryServices.MoveCurrentTo(item);
			}
		}


		void FlipFactories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Every new item must be a FlipFactoryService or the loop's cast throws. Each add runs
			// synchronously on the dispatcher thread that owns the view.
			if (e.NewItems != null && e.NewItems.Count > 0)
			{
				foreach (FlipFactoryService service in e.NewItems)
				{
					var collection = this.flipFactoryServices.SourceCollection as ObservableCollection<FlipFactoryServiceViewModel>;

					this.flipFactoryServices.Dispatcher.Invoke((ThreadStart) delegate
						{
							collection.Add(new FlipFactoryServiceViewModel(service));
						});

					
				}
			}
			
		}

		~FlipFactoryAddInViewModel()
		{
			if(this.accounts != null)
			{
				accounts.Dispose();
				this.accounts.CurrentChanged -= new System.EventHandler(this.accounts_CurrentChanged);
			}
			if(this.factories != null)
			{
				factories.Dispose();
				this.factories.CurrentChanged -= new System.EventHandler(this.factories_CurrentChanged);
			}
			if (this.flipFactoryServices != null)
			{
				this.flipFactoryServices.Dispose();
				this.flipFactoryServices.CurrentChanged -= new System.EventHandler(this.flipFactoryServices_CurrentChanged);
			}

			if (FlipFactoryAddIn.flipFactoryServiceBrowser != null)
			{
				FlipFactoryAddIn.flipFactoryServiceBrowser.FlipFactories.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(FlipFactories_CollectionChanged);
			}

		}

		#endregion

		#region Refresh

		public ICommand RefreshCommand
		{
			get
			{
				if(this.refreshCommand == null)
				{
                    this.refreshCommand = new RelayCommand(param => this.OnRefresh());
				}
				return this.refreshCommand;
			}
		}

		private void OnRefresh()
		{
			FlipFactoryAddIn.flipFactoryServiceBrowser.Refresh();
		}
		#endregion
		#region Helpers
		private void GetAccounts(string address)
		{
			try
			{
				
                // The address supplies the host and optional port exactly as stored. Only failures
                // while creating or starting the request are caught here; OnGetAccounts handles
                // failures in the response.
                string requestString = @"http://" + address + @"/Procedure?method=getAccounts";
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestString);
				request.BeginGetResponse(new AsyncCallback(OnGetAccounts), request);
			}
			catch(Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
		}
		#endregion

		#region Events
		void flipFactoryServices_CurrentChanged(object sender, EventArgs e)
		{
			FlipFactoryServiceViewModel view = this.flipFactoryServices.CurrentItem as FlipFactoryServiceViewModel;

			if (view != null)
			{
				// Clearing both views first empties the account and factory lists in the UI while
				// the new service's data loads.
				this.accounts = null;
				this.factories = null;
				this.FirePropertyChanged(new PropertyChangedEventArgs("Accounts"));
                this.FirePropertyChanged(new PropertyChangedEventArgs("Factories"));
				
				Thread myThread = new Thread(PopulateInformation);
				myThread.Start(view);
			}
		}

		void PopulateInformation(object obj)
		{
			string address = null;

			// Takes either a raw address string or a service view model, from which it forms
			// IP:Port; any other argument stores a null address.
			if (obj is string)
			{
				address = obj as string;
			}
			else if (obj is FlipFactoryServiceViewModel)
			{
				FlipFactoryServiceViewModel service = obj as FlipFactoryServiceViewModel;
				address = service.IPAddress + ":" + service.Port.ToString();
			}

			this.settings[ParameterIDs.Address].Value = address;
			this.FirePropertyChanged(new PropertyChangedEventArgs("Address"));
            

			this.GetAccounts(address);
			// A fresh protocol view model is built for each address, and the change is announced
			// here because the property setter raises no notification.
			this.FlipFactoryProtocolViewModel = new ViewModel.FlipFactoryProtocolViewModel(this);
            this.FirePropertyChanged(new PropertyChangedEventArgs("FlipFactoryProtocolViewModel"));
			
		}

		#endregion
		#region HttpHandler
		private void OnGetAccounts(IAsyncResult asyncResult)
		{
			try
			{
				HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;

				XDocument accountsDoc;
				using (HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse)
				using (XmlTextReader reader = new XmlTextReader(response.GetResponseStream()))
				{
					// With no resolver, the parser fetches no external resources, such as DTDs,
					// that the response refers to.
					reader.XmlResolver = null;

					accountsDoc = XDocument.Load(reader);
				}

				// The old view is unhooked and disposed before it is replaced, so it stops
				// reacting to selection changes.
				if (this.accounts != null)
				{
					this.accounts.CurrentChanged -= new System.EventHandler(this.accounts_CurrentChanged);
					this.accounts.Dispose();
				}

				// The view is created on the services view's dispatcher thread because a
				// CollectionView is tied to the thread that creates it.
				this.flipFactoryServices.Dispatcher.Invoke((ThreadStart) delegate
				{
				// Every account element anywhere in the response adds its username attribute: two
				// accounts with usernames a and b give the list a, b.
				this.accounts = new DisposableCollectionView(accountsDoc.Descendants("account").Attributes("username").Select<XAttribute, string>(x => x.Value.ToString()));

				// Reselects the stored account. If it is not in the list, the first account is
				// chosen, and an empty list leaves no current item.
				this.accounts.MoveCurrentTo(this.settings[ParameterIDs.AccountName].ValueString);

				if (this.accounts.CurrentItem == null)
				{
					this.accounts.MoveCurrentToFirst();
				}

				// Attached only after the initial positioning, so that positioning neither
				// overwrites the stored account nor sends a getUser request.
				this.accounts.CurrentChanged += new System.EventHandler(this.accounts_CurrentChanged);
				});
				this.FirePropertyChanged(new PropertyChangedEventArgs("Accounts"));
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
		}

		void accounts_CurrentChanged(object sender, System.EventArgs e)
		{
			// Stores the chosen account and asks the current address for that user's details;
			// OnGetUser turns the response into the factory list.
			this.settings[ParameterIDs.AccountName].Value = this.accounts.CurrentItem.ToString();
            string requestString = @"http://" + this.settings[ParameterIDs.Address].ValueString + @"/Procedure?method=getUser&username=" + this.accounts.CurrentItem.ToString();
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestString);
			request.BeginGetResponse(new AsyncCallback(OnGetUser), request);
		}

		private void OnGetUser(IAsyncResult asyncResult)
		{
			try
			{
				HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;

				XDocument factoryDoc;
				using (HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse)
				using (XmlTextReader reader = new XmlTextReader(response.GetResponseStream()))
				{
					reader.XmlResolver = null;

					factoryDoc = XDocument.Load(reader);
				}

				if (this.factories != null)
				{
					this.factories.CurrentChanged -= new System.EventHandler(this.factories_CurrentChanged);
					this.factories.Dispose();
				}

				this.flipFactoryServices.Dispatcher.Invoke((ThreadStart) delegate
				{
				// Factories are the name attributes of every factory element in the response. They
				// are selected and hooked up the same way as accounts: the stored factory first,
				// otherwise the first entry.
				this.factories = new DisposableCollectionView(factoryDoc.Descendants("factory").Attributes("name").Select<XAttribute, string>(x => x.Value.ToString())); ;
				this.factories.MoveCurrentTo(this.settings[ParameterIDs.FactoryName].ValueString);

				if (this.factories.CurrentItem == null)
				{
					this.factories.MoveCurrentToFirst();
				}

				this.factories.CurrentChanged += new System.EventHandler(this.factories_CurrentChanged);
				});
				this.FirePropertyChanged(new PropertyChangedEventArgs("Factories"));
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			
		}

		private void factories_CurrentChanged(object sender, System.EventArgs e)
		{
			// The current item is null when the view moves off the list, and then the stored
			// factory name is kept.
			if (this.factories.CurrentItem != null)
			{
				this.settings[ParameterIDs.FactoryName].Value = this.factories.CurrentItem.ToString();
			}
		}
		#endregion
		#region Accessors
		public IEnumerable Factories
		{
			get { return this.factories; }
		}

		public IEnumerable Accounts
		{
			get { return this.accounts; }
		}

		public string Address
		{
			get
			{
				return this.settings[ParameterIDs.Address].ValueString;
			}
			// Stores the address, requests accounts and then starts PopulateInformation with it.
			// That method stores the address again, raises the Address change, sends another
			// getAccounts request and rebuilds the protocol view model.
			set
			{
				this.settings[ParameterIDs.Address].Value = value;
				this.GetAccounts(value);

				Thread myThread = new Thread(PopulateInformation);
				myThread.Start(this.Address);

			}
		}


		public string FileLocation
		{
			get
			{
                // Reads from the FileFormat setting, which the setter writes together with the
                // fileLocation field.
                return this.settings[ParameterIDs.FileFormat].ValueString;
			}
			set
			{
				this.fileLocation = value;
				this.settings[ParameterIDs.FileFormat].Value = value;
				this.FirePropertyChanged(new PropertyChangedEventArgs("FileLocation"));
			}

		}

		public FlipFactoryProtocolViewModel FlipFactoryProtocolViewModel
		{
			get { return flipFactoryProtocolViewModel; }
			set { flipFactoryProtocolViewModel = value; }
		}

		#endregion
		void FirePropertyChanged(PropertyChangedEventArgs args)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, args);
			}
		}

		public IEnumerable FlipFactoryServiceViewModels 
		{
			get { return this.flipFactoryServices; }
		}
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

		public void OnSelectFile()
		{
		}
	}


	}
