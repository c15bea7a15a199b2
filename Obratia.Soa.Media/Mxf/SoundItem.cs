/*
 * Holds the sound settings shared by essence items: sample format, channel count and per-channel
 * coding keys. The edit rate always follows the writer's picture item, and the Coding and EditRate
 * setters discard their value.
 */
namespace Obratia.Soa.Media.Mxf
{
	using System;
	using System.Collections.Generic;

	public abstract class SoundItem : EssenceItem
	{
		#region Constructors

		public SoundItem(GenericContainerWriter writer) :
			base(writer)
		{
			// Defaults are 16-bit big-endian and two channels. There are no channel coding keys
			// yet, so one per channel must be added before AesSoundItem builds its descriptors.
			this.format = Obratia.Soa.Media.AudioFormat.Int16Big;
			this.channels = 2;

			this.coding = new List<UL>();
		}

		#endregion

		#region EssenceItem

		public override UL Coding
		{
			get { return UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE; }
			set { }
		}

		public override Rational EditRate 
		{
			get { return Writer.Picture.EditRate; }
			set {}
		}

		#endregion

		#region Public Members

		public virtual AudioFormat AudioFormat
		{
			get { return this.format; }
			set
			{
				// Accepts only 16- and 24-bit integer formats in either byte order; anything else
				// throws NotSupportedException.
				switch (value)
				{
					case Obratia.Soa.Media.AudioFormat.Int16Big:
					case Obratia.Soa.Media.AudioFormat.Int16Little:
					case Obratia.Soa.Media.AudioFormat.Int24Little:
					case Obratia.Soa.Media.AudioFormat.Int24Big:
						break;
					default:
						throw new NotSupportedException();
				}

				this.format = value;
			}
		}

		public virtual int Channels
		{
			get { return this.channels; }
			set { this.channels = value; }
		}

		public List<UL> ChannelCoding
		{
			get { return this.coding; }
		}

		#endregion

		AudioFormat format;
		int channels;

		List<UL> coding;
	}
}
