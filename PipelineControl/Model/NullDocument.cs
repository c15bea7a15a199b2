/*
 * Empty document and capture engine types whose constructors and StartCapture do nothing;
 * NullDocumentModel pairs them as a placeholder.
 */
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Net;

namespace Obratia.Soa.Application.Pipeline.Model
{
	public class NullDocument : DocumentBase
	{
		public NullDocument() : base() { }
	}

	public class NullEngine : CaptureEngine
	{
		public NullEngine() { }

		public override void StartCapture()
		{
		}
	}
}
