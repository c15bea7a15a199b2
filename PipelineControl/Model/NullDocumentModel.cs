/*
 * Placeholder document model built on a NullDocument and a NullEngine. Its constructor stops the
 * engine and disposes the model right after the base setup. Every override of video, time base,
 * document-property and engine-event handling is empty, so anything that reaches it has no effect.
 */
using System.ComponentModel;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Model
{
	public class NullDocumentModel : DocumentModel<NullDocument>
	{
		public NullDocumentModel(MainModel mainModel) :base(new NullDocument(), new NullEngine(), mainModel)
		{
			this.StopEngine();
			this.Dispose();
		}

		public override void UpdateVideo(Obratia.Soa.Media.VideoFormat format, Obratia.Soa.Pipeline.VerticalResolution verticalResolution, Obratia.Soa.Pipeline.HorizontalResolution horizontalResolution, double frameRate)
		{
		}

		public override void UpdateTimeBase(TimeBase timeBase)
		{
		}

		protected override void document_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void engine_FrameReceived(RtpFrame frame)
		{
		}

		protected override void engine_FrameSent(RtpFrame frame)
		{	
		}

		protected override void OnEngineSessionEvent(object sender, EngineEventArgs e)
		{
		}
	}
}
