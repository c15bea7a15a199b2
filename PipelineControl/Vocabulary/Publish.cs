/*
 * Declares the Publish component, serialized as the Publish root, along with a set of fixed Guid
 * identifiers exposed as static fields for code that needs to name a publish target.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
	using System;
	using Obratia.Soa.Vocabulary;
    using System.Xml.Serialization;

    [XmlRoot("Publish", Namespace = "urn:obratia.net:soa:core")]
	public class Publish : Component
	{
		/// <summary>
		/// These fields are static and not readonly, so any assignment changes the value for every
		/// reader. XmlSerializer skips static fields, so none of them appear in a serialized
		/// Publish document.
		/// </summary>
		public static Guid FlipFactory = new Guid("DF1801E8-9BAF-43f7-9DEA-23635A25413A");
		public static Guid EpisodeEngine = new Guid("911AD3D6-C3A9-4bd6-BFC7-76558EDAFF68");
		public static Guid InstantMessage = new Guid("A23921AF-2E06-401d-9178-71F9062CE12E");
		public static Guid CopyFile = new Guid("F839E720-E79B-47ad-B2AB-25C23AABD0AA");
		public static Guid AvidMxfCopyFile = new Guid("4AA0AA9F-FBBD-43fe-9C5E-9E342D9633AC");
		public static Guid TransmitDocument = new Guid("6516698D-2914-47ca-B444-D55F0904AC9E");
		public static Guid SideCarXml = new Guid("C22A641E-DA5F-49d2-B662-19BE9F927D62");
		public static Guid Spots = new Guid("DBB87198-C4F4-4158-8CE2-AC483DB5CF82");
		public static Guid Vantage = new Guid("A8B42F2C-DD02-4551-9A93-E74E6A901480");
		public static Guid Agility = new Guid("6FA4D36E-891A-451b-9822-67BC68D6FD25");
		public static Guid Episode = new Guid("5743464A-A6F7-4644-A1AE-A95C1061D900");
		public Publish() {}
	}

}
