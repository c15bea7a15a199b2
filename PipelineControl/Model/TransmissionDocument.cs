using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Model
{
	//--------------------------------------------------------------------------------
	//	TransmissionDocument
	//--------------------------------------------------------------------------------
	public class TransmissionDocument
	{
        private	readonly	Guid						transmissionGuid;
        private				DocumentBase				document;
		private				byte[]						documentBytes;
		private				TransmissionSection			contiguousSection		=	new TransmissionSection(offset: 0, length: 0);
		private				List<TransmissionSection>	missingSections			=   new List<TransmissionSection>();

        //----------------------------------------------------------------------------
        //  construction
        //  properties
        //----------------------------------------------------------------------------
        public TransmissionDocument(Guid transmissionGuid)	
		{ 
			this.transmissionGuid = transmissionGuid; 
		}

        public		Guid	TransmissionGuid	{ get { return transmissionGuid; } }


        //----------------------------------------------------------------------------
        //  FillDocument
        //----------------------------------------------------------------------------
		public TransmissionSection FillDocument(long documentBytesLength, long offset, byte[] datagram, byte headerOffset)
		{
			if (datagram == null)
				throw new ArgumentNullException("datagram");
			if (headerOffset > datagram.Length)
				throw new ArgumentOutOfRangeException("headerOffset");
			if (documentBytesLength < 0)
				throw new ArgumentOutOfRangeException("documentBytesLength");
			if (this.documentBytes != null && documentBytesLength != this.documentBytes.LongLength)
				throw new ArgumentOutOfRangeException("documentBytesLength");
			if (offset < 0 || offset > documentBytesLength)
				throw new ArgumentOutOfRangeException("offset");

			long	bytesToCopy		= datagram.Length - headerOffset;
			if (documentBytesLength - offset < bytesToCopy)
				bytesToCopy = documentBytesLength - offset;

			TransmissionSection	newContiguousSection		= new TransmissionSection(offset: 0,	length: 0);

			//	Create doc bytes on first transmission
			if (this.documentBytes == null)
			{
				this.documentBytes = new byte[documentBytesLength];
				this.missingSections.Add(new TransmissionSection(offset: 0, length: documentBytesLength));
			}

			//	Calculate next expected byte of doc	
			long	nextDocByte = this.contiguousSection.Offset + this.contiguousSection.Length;

			//	If received bytes are just part of the next missing section return the current
			//	as there hasn't been a detectable change in the current contiguous section
			if (offset == nextDocByte)
			{
				this.contiguousSection.Length += bytesToCopy;		//	Just add to current contiguous section if we can
				this.missingSections.RemoveAll(s => this.contiguousSection.Offset <= s.Offset && this.contiguousSection.Offset + this.contiguousSection.Length >= s.Offset + s.Length);
			}
			else
			{
				//	We are losing datagram bytes

				//	Retain a copy of the current contiguous section as we will alter it below and need to
				//	keep the old values for some of the comparisons

				TransmissionSection oldContiguousSection = this.contiguousSection;
				newContiguousSection = oldContiguousSection;

				//	Remove all missing sections already contained within the current contiguous section
				var removeList	=	this.missingSections.Where(s =>	oldContiguousSection.Offset			<= s.Offset	
																&&	oldContiguousSection.Offset + oldContiguousSection.Length >= s.Offset + s.Length
																);

				foreach (var s in removeList.ToList())
				{
					this.missingSections.Remove(s);
				}

				//	Missing sections starting within the current contiguous section and ending after it now start at its end
				foreach (var s in this.missingSections.Where(m =>	oldContiguousSection.Offset <= m.Offset
																&&	oldContiguousSection.Offset + oldContiguousSection.Length < m.Offset + m.Length
																&&	oldContiguousSection.Offset + oldContiguousSection.Length > m.Offset).ToList())
				{
					var trimmed = s;
					trimmed.ModifyOffset(this.contiguousSection.Offset + this.contiguousSection.Length);
					this.missingSections.Remove(s);
					this.missingSections.Add(trimmed);
				}

				//	Missing sections starting before the current contiguous section and ending within it now end at its start
				foreach (var s in this.missingSections.Where(m =>	oldContiguousSection.Offset > m.Offset
																&&	oldContiguousSection.Offset < m.Offset + m.Length
																&&	oldContiguousSection.Offset + oldContiguousSection.Length >= m.Offset + m.Length).ToList())
				{
					this.missingSections.Remove(s);
					this.missingSections.Add(new TransmissionSection(offset: s.Offset, length: this.contiguousSection.Offset - s.Offset));
				}

				//	Missing sections spanning the current contiguous section are split into the parts before and after it
				foreach (var s in this.missingSections.Where(m =>	oldContiguousSection.Offset > m.Offset
																&&	oldContiguousSection.Offset + oldContiguousSection.Length < m.Offset + m.Length).ToList())
				{
					this.missingSections.Remove(s);
					this.missingSections.Add(new TransmissionSection(offset: s.Offset, length: this.contiguousSection.Offset - s.Offset));
					this.missingSections.Add(new TransmissionSection(offset: this.contiguousSection.Offset + this.contiguousSection.Length, length: s.Offset + s.Length - (this.contiguousSection.Offset + this.contiguousSection.Length)));
				}

				if (offset > nextDocByte)
				{
					this.missingSections.Add(new TransmissionSection(offset: nextDocByte, length: offset - nextDocByte));
				}

				this.contiguousSection = new TransmissionSection(offset: offset, length: bytesToCopy);

			}

			Array.Copy(sourceArray: datagram, sourceIndex: headerOffset, destinationArray: this.documentBytes, destinationIndex: offset, length: bytesToCopy);

			if (this.missingSections.Count == 0)
			{
				var documentText = Encoding.UTF8.GetString(this.documentBytes);

				document = Obratia.Soa.Vocabulary.Document.Deserialize(typeof(ScheduleDocument), documentText) as Vocabulary.DocumentBase;
			}

			return newContiguousSection;
		}
	}


	//------------------------------------------------------------------------------
	//	Single section of a transmitted document
	//------------------------------------------------------------------------------
	public struct TransmissionSection
	{
		private	long	offset;
		private	long	length;


		public TransmissionSection(long offset, long length)
		{
			this.offset		=	offset; 
			this.length		=	length; 
		}

		public	long	Offset		{ get { return offset; } }
		
		public	long	Length		{ get { return length; } set { length = value; } }


		public	void	ModifyOffset(long offset)
		{
			var	offsetDelta = offset - this.offset;

			this.offset += offsetDelta;
			this.length -= offsetDelta;
		}
	}
}
