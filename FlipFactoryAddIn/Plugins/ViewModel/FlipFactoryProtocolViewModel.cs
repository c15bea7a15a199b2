using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
	/// <summary>
	/// Backs the Browse popup of the file location: a folder tree whose roots are the drives of this
	/// machine. The selected folder becomes the owner's FileLocation.
	/// </summary>
	public class FlipFactoryProtocolViewModel
	{
		private FlipFactoryAddInViewModel owner;
		private ObservableCollection<ProtocolItemViewModel> protocolItems = new ObservableCollection<ProtocolItemViewModel>();

		public FlipFactoryProtocolViewModel(FlipFactoryAddInViewModel owner)
		{
			this.owner = owner;
			foreach (string drive in Directory.GetLogicalDrives())
			{
				ProtocolItemViewModel item = new ProtocolItemViewModel(drive);
				item.LoadChildren();
				this.protocolItems.Add(item);
			}
		}

		public ObservableCollection<ProtocolItemViewModel> ProtocolItems
		{
			get { return this.protocolItems; }
		}

		public void OnSelect(ProtocolItemViewModel item)
		{
			this.owner.FileLocation = item.Path;
		}
	}

	/// <summary>
	/// One folder of the tree. Children are read one level ahead, so a folder shows its expander
	/// before it is opened.
	/// </summary>
	public class ProtocolItemViewModel
	{
		private string path;
		private bool loaded;
		private ObservableCollection<ProtocolItemViewModel> children = new ObservableCollection<ProtocolItemViewModel>();

		public ProtocolItemViewModel(string path)
		{
			this.path = path;
		}

		public string Path
		{
			get { return this.path; }
		}

		public string Text
		{
			get
			{
				string name = System.IO.Path.GetFileName(this.path);
				return String.IsNullOrEmpty(name) ? this.path : name;
			}
		}

		public ObservableCollection<ProtocolItemViewModel> Children
		{
			get { return this.children; }
		}

		public void OnExpanded()
		{
			foreach (ProtocolItemViewModel child in this.children)
			{
				child.LoadChildren();
			}
		}

		internal void LoadChildren()
		{
			if (this.loaded)
			{
				return;
			}
			this.loaded = true;
			try
			{
				foreach (string directory in Directory.GetDirectories(this.path))
				{
					this.children.Add(new ProtocolItemViewModel(directory));
				}
			}
			catch (Exception)
			{
				// A drive that is not ready or a folder that cannot be read shows no children.
			}
		}
	}
}
