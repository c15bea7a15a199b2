using System.Collections.ObjectModel;

namespace Obratia.Soa.Application.Pipeline.Model
{
	/// <summary>
	/// The documents being received from other stations, shown by the transmission monitor.
	/// </summary>
	public class TransmissionReceiverModel
	{
		public ObservableCollection<TransmissionDocument> Documents
		{
			get { return documents; }
		}

		private readonly ObservableCollection<TransmissionDocument> documents = new ObservableCollection<TransmissionDocument>();
	}
}
