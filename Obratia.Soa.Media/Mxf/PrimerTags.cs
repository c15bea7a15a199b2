namespace Obratia.Soa.Media.Mxf
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Primer pack that associates local tags with UL labels.
	/// </summary>
	public partial class Primer
	{
        /// <summary>
        /// As a 16-byte UUID, used to uniquely label any element of data or object (of any size) for the purpose of linking from metadata defined in this specification.
        /// Specifically, it is the unqiue ID of the package with which the file is associated
        /// </summary>
        /// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
        /// <keyword>DataID</keyword>
        /// <category>Sets and Packs</category>
        /// <registeredName>InstanceUID</registeredName>
        public static readonly UL MXF_GENERATION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x08, 0x00, 0x00, 0x00);

		/// <summary>
		/// As an eight-byte UL, a reference to the SMPTE Labels Registry, used to identify the specific data elements that have standardized identifiers.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DataID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DataDefinition</registeredName>
		public static readonly UL MXF_DATA_DEFINITION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x07, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// 64-bit integer containing the number of edit units for the duration of the item with which the property is associated.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>Duration</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Duration</registeredName>
		public static readonly UL MXF_DURATION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x02, 0x01, 0x01, 0x03, 0x00, 0x00);

		/// <summary>
		/// A 16-byte aray of strong references to structural components of a package
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>StructuralComponents</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageTracks</registeredName>
		public static readonly UL MXF_STRUCTURAL_COMPONENTS_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x06, 0x09, 0x00, 0x00);

		/// <summary>
		/// A 32-byte value that is a strong reference to a source package, which is enough to uniquely identify the essence within this MXF file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SourcePackage</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SourcePackage</registeredName>
		public static readonly UL MXF_SOURCE_PACKAGE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x03, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// A strong reference to the source package used to identify the Track that references the the Essence Container. 
		/// Currently this may be a SourcePackage only.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SourceTrack</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SourceTrack</registeredName>
		public static readonly UL MXF_SOURCE_TRACK_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x03, 0x02, 0x00, 0x00, 0x00);

		/// <summary>
		/// A UMID that is used to globally identify a package of content. This value is only here for reading pre-standards Avid files.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PackageUID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageUID</registeredName>
		public static readonly UL MXF_UNKNOWN_1103_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x07, 0x06, 0x01, 0x01, 0x03, 0x07, 0x00, 0x00, 0x00);

		/// <summary>
		/// A reference to the package this track represents, or is derived from. This value is only here for reading pre-standards Avid files.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PackageRef</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>TrackDerivationReference</registeredName>
		public static readonly UL MXF_UNKNOWN_1104_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x08, 0x06, 0x01, 0x01, 0x03, 0x08, 0x00, 0x00, 0x00);

		/// <summary>
		/// 64-bit integer, rounded up to the next integer, that indicates where playback is to start in this section.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>StartPosition</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>StartPosition</registeredName>
		public static readonly UL MXF_START_POSITION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x03, 0x01, 0x04, 0x00, 0x00);

		/// <summary>
		/// The number of edit units from the start of the timecode track to the start of the file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>StartTimecode</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>StartTimecode</registeredName>
		public static readonly UL MXF_START_TIMECODE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x03, 0x01, 0x05, 0x00, 0x00);

		/// <summary>
		/// An explicit representation of the rounding semantics that apply to the number of frames per edit unit. 
		/// Currently rates are only supported with round up to the next frame.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>RoundedTimecodeBase</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>RoundedTimecodeBase</registeredName>
		public static readonly UL MXF_ROUNDED_TIMECODE_BASE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x04, 0x01, 0x01, 0x02, 0x06, 0x00, 0x00);

		/// <summary>
		/// A Boolean value that indicates whether or not frame dropping is used.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DropFrame</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DropFrame</registeredName>
		public static readonly UL MXF_DROP_FRAME_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x04, 0x01, 0x01, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// Contains an array of package collection elements.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PackageCollection</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageCollection</registeredName>
		public static readonly UL MXF_PACKAGE_COLLECTION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x05, 0x01, 0x00, 0x00);

		/// <summary>
		/// A list of pointers to the essence container data in the file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>EssenceContainerData</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>EssenceContainerData</registeredName>
		public static readonly UL MXF_ESSENCE_CONTAINER_DATA_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x05, 0x02, 0x00, 0x00);

		/// <summary>
		/// An strong reference to the package the KLV that's within this MXF file is related to in the framework.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>LinkedPackage</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>LinkedPackage</registeredName>
		public static readonly UL MXF_LINKED_PACKAGE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x06, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// An array of weak references to locators
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>LocatorArray</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Locators</registeredName>
		public static readonly UL MXF_LOCATOR_ARRAY_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x06, 0x03, 0x00, 0x00);

		/// <summary>
		/// 32 bit rational number encoded in signed 16.16 bit format.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SampleRate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SampleRate</registeredName>
		public static readonly UL MXF_SAMPLE_RATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x06, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// The length in bytes, not including KLV header length
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ContainerDuration</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ContainerDuration</registeredName>
		public static readonly UL MXF_CONTAINER_DURATION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x06, 0x01, 0x02, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// A reference to the essence container TV or Film with which this Essence Descriptor is associated. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>EssenceContainer</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>EssenceContainer</registeredName>
		public static readonly UL MXF_ESSENCE_CONTAINER_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x01, 0x02, 0x00, 0x00);

		/// <summary>
		/// A reference to the codec TV or Film with which the values are directly associated. 
		/// With most codecs, a value of the wildcard key will be used, since it is defined by the format of the essence elements.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>Codec</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Codec</registeredName>
		public static readonly UL MXF_CODEC_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x01, 0x03, 0x00, 0x00);

		/// <summary>
		/// A reference to the TrackID that matches a Track ID in the package referenced.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>LinkedTrackID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>LinkedTrackID</registeredName>
		public static readonly UL MXF_LINKED_TRACK_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x06, 0x01, 0x01, 0x03, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// A reference to a specific scanning technique applied to the image
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PictureEssenceCoding</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PictureEssenceCoding</registeredName>
		public static readonly UL MXF_PICTURE_ESSENCE_CODING_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x06, 0x01, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Stored height of a single FIELD---not frame--of the video
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>StoredHeight</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>StoredHeight</registeredName>
		public static readonly UL MXF_STORED_HEIGHT_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x02, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// Width of a single scan of the image in pixels
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>StoredWidth</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>StoredWidth</registeredName>
		public static readonly UL MXF_STORED_WIDTH_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x02, 0x02, 0x00, 0x00, 0x00);

		/// <summary>
		/// Height of the image in pixels
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SampledHeight</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SampledHeight</registeredName>
		public static readonly UL MXF_SAMPLED_HEIGHT_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x07, 0x00, 0x00, 0x00);

		/// <summary>
		/// Width in pixels of the pixel sampling area within the file 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SampledWidth</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SampledWidth</registeredName>
		public static readonly UL MXF_SAMPLED_WIDTH_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x08, 0x00, 0x00, 0x00);

		/// <summary>
		/// Horizontal offset of the area sampled in the file expressed in pixels
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SampledXOffset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SampledXOffset</registeredName>
		public static readonly UL MXF_SAMPLED_X_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x09, 0x00, 0x00, 0x00);

		/// <summary>
		/// Vertical offset of the area in the file expressed in pixels
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SampledYOffset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SampledYOffset</registeredName>
		public static readonly UL MXF_SAMPLED_Y_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x0A, 0x00, 0x00, 0x00);

		/// <summary>
		/// Recommended height of the image to use while in display expressed in pixels.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DisplayHeight</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DisplayHeight</registeredName>
		public static readonly UL MXF_DISPLAY_HEIGHT_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x0B, 0x00, 0x00, 0x00);

		/// <summary>
		/// Recommended width of the image to use while in display expressed in pixels
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DisplayWidth</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DisplayWidth</registeredName>
		public static readonly UL MXF_DISPLAY_WIDTH_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x0C, 0x00, 0x00, 0x00);

		/// <summary>
		/// Horizontal offset to use for displaying the image expressed in pixels. 
		/// Unless specified in the codec specification, this will generally be 0 meaning that display starts at the first pixel of the image rectangle.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DisplayXOffset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DisplayXOffset</registeredName>
		public static readonly UL MXF_DISPLAY_X_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x0D, 0x00, 0x00, 0x00);

		/// <summary>
		/// VerticalOffset to use for displaying the image expressed in pixels.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DisplayYOffset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DisplayYOffset</registeredName>
		public static readonly UL MXF_DISPLAY_Y_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x0E, 0x00, 0x00, 0x00);

		/// <summary>
		/// A value indicating whether a picture sample is stored as a single frame, as separate fields, or as separeate segmented frames in the essence container. 
		/// For a list of possible values see 2.2.49 in the pdf file above. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>FrameLayout</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>FrameLayout</registeredName>
		public static readonly UL MXF_FRAME_LAYOUT_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x03, 0x01, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// Define properties within the video for each line within the frames
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>802M_VideoLineMap</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>802M_VideoLineMap</registeredName>
		public static readonly UL MXF_VIDEO_LINE_MAP_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x03, 0x02, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// The displayed aspect ratio to use while displaying the image data in full frame mode.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AspectRatio</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AspectRatio</registeredName>
		public static readonly UL MXF_ASPECT_RATIO_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x01, 0x01, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// The method for interpreting an alpha sample
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AlphaTransparency</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AlphaTransparency</registeredName>
		public static readonly UL MXF_ALPHA_TRANSPARENCY_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x01, 0x02, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// A defined transformation that was applied to the image before storing it in the file. 
		/// This transformation is necessary to reconvert the image data to position and scale it correctly for display.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>CaptureGamma</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>CaptureGamma</registeredName>
		public static readonly UL MXF_CAPTURE_GAMMA_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x02, 0x01, 0x01, 0x01, 0x02, 0x00);

		/// <summary>
		/// Padding between each image, either VideoLineMap or AlternateScanning
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>VideoPaddingBits</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ImageAlignmentOffset</registeredName>
		public static readonly UL MXF_IMAGE_ALIGNMENT_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x18, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// F1/F2 indicator
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>FieldDominance</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>FieldDominance</registeredName>
		public static readonly UL MXF_FIELD_DOMINANCE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x03, 0x01, 0x06, 0x00, 0x00, 0x00);

		/// <summary>
		/// How many bytes from the first byte of the image in the essence container, to the first line of the actual image data.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ImageStartOffset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ImageStartOffset</registeredName>
		public static readonly UL MXF_IMAGE_START_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x18, 0x01, 0x02, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Similar to the ImageStartOffset, in terms of skipping image data, this is how many bytes from the end of the last line to the end of the LAST image in the essenceContainer
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ImageEndOffset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ImageEndOffset</registeredName>
		public static readonly UL MXF_IMAGE_END_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x18, 0x01, 0x03, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// CCIR Rec. 601
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SignalStandard</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SignalStandard</registeredName>
		public static readonly UL MXF_SIGNAL_STANDARD_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x05, 0x01, 0x13, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Offset in bytes from the previous row to the next row for stored F2.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>StoredF2Offset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>StoredF2Offset</registeredName>
		public static readonly UL MXF_STOREDF2_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x01, 0x03, 0x02, 0x08, 0x00, 0x00, 0x00);

		/// <summary>
		/// Offset in bytes from the previous row to the next row for stored f2.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DisplayF2Offset</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DisplayF2Offset</registeredName>
		public static readonly UL MXF_DISPLAYF2_OFFSET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x01, 0x03, 0x02, 0x07, 0x00, 0x00, 0x00);

		/// <summary>
		/// AFD. See SMPTE 2016-1 for a list of AFD values. Roughly speaking, # values of Cropping and dup available,
		/// but # used in MXF not clear.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ActiveFormatDescriptor</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ActiveFormatDescriptor</registeredName>
		public static readonly UL MXF_ACTIVE_FORMAT_DESCRIPTOR_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x01, 0x03, 0x02, 0x09, 0x00, 0x00, 0x00);

		/// <summary>
		/// Bit depth (including any sign bits) of the pixel data components. Must be an integer multiple of 8 bits.
		/// For example, set to 16 for 10 bits of data packed into a 16 bit container.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ComponentDepth</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ComponentDepth</registeredName>
		public static readonly UL MXF_COMPONENT_DEPTH_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x05, 0x03, 0x0A, 0x00, 0x00, 0x00);

		/// <summary>
		/// Horizontal chroma downsample; how many times chroma values (CbCr, etc) are missing between each Y sample.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>HorizontalSubsampling</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>HorizontalSubsampling</registeredName>
		public static readonly UL MXF_HORIZONTAL_SUBSAMPLING_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// Expression of the location of subsampled color components with respect to luma components. Values as 801M.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ColorSiting</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ColorSiting</registeredName>
		public static readonly UL MXF_COLOR_SITING_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x01, 0x06, 0x00, 0x00, 0x00);

		/// <summary>
		/// Value of Y, Cb, or Cr component that represents a black pixel level. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>BlackRefLevel</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>BlackRefLevel</registeredName>
		public static readonly UL MXF_BLACK_REF_LEVEL_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x03, 0x03, 0x00, 0x00, 0x00);

		/// <summary>
		/// Value of Y, Cb, or Cr component that represents a white pixel level.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>WhiteRefLevel</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>WhiteRefLevel</registeredName>
		public static readonly UL MXF_WHITE_REF_LEVEL_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x05, 0x03, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// Range of quantized values represented by Y, Cb, or Cr component.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ColorRange</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ColorRange</registeredName>
		public static readonly UL MXF_COLOR_RANGE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x05, 0x03, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// Unused bits in each pixel datum. Zero should be expected unless otherwise specified.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PaddingBits</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PaddingBits</registeredName>
		public static readonly UL MXF_PADDING_BITS_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x18, 0x01, 0x04, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// How many times lines are skipped between each chroma line. In 420/CbYAYCrYA, this is 2.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>VerticalSubsampling</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>VerticalSubsampling</registeredName>
		public static readonly UL MXF_VERTICAL_SUBSAMPLING_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x05, 0x01, 0x10, 0x00, 0x00, 0x00);

		/// <summary>
		/// Related to ComponentDepth. This is the number of bits of the pixel component that are used for alpha (or 0 if no alpha.)
		/// In typicaly situations, this should be ComponentDepth less one, or as appropriate for PaddingBits.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AlphaSampleDepth</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AlphaSampleDepth</registeredName>
		public static readonly UL MXF_ALPHA_SAMPLE_DEPTH_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x01, 0x05, 0x03, 0x07, 0x00, 0x00, 0x00);

		/// <summary>
		/// If it is important that the original byte order be perserved, then this Boolean value should be set to TRUE.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ReverseByteOrder</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ReverseByteOrder</registeredName>
		public static readonly UL MXF_REVERSE_BYTE_ORDER_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x03, 0x01, 0x02, 0x01, 0x0A, 0x00, 0x00, 0x00);

		/// <summary>
		/// ABS file time stamp indicating when was this essence was last modified.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>FileLastModifiedTime</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>FileLastModifiedTime</registeredName>
		public static readonly UL MXF_FILE_LAST_MODIFIED_TIME_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x10, 0x02, 0x04, 0x00, 0x00);

		/// <summary>
		/// Used to structure the metadata that defines the content of the file
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ContentStorage</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ContentStorage</registeredName>
		public static readonly UL MXF_CONTENT_STORAGE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x02, 0x01, 0x00, 0x00);

		/// <summary>
		/// Defines the version number of the Primer; the version belonging to the preface and each of the identification sets in an MXF file should match.
		/// In this case it would be version 1.2.5.0
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>Version</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Version</registeredName>
		public static readonly UL MXF_VERSION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x03, 0x01, 0x02, 0x01, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// Strong reference to a vector of identification sets contained in the MXF file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>IdentificationSet</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Identifications</registeredName>
		public static readonly UL MXF_IDENTIFICATION_SET_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x06, 0x04, 0x00, 0x00);

		/// <summary>
		/// Defines which metadata values where available and what there types are.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ObjectModelVersion</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ObjectModelVersion</registeredName>
		public static readonly UL MXF_OBJECT_MODEL_VERSION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x03, 0x01, 0x02, 0x01, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// Singular reference to an instance of a UMID within the Materials Package set
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PrimaryPackage</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PrimaryPackage</registeredName>
		public static readonly UL MXF_PRIMARY_PACKAGE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x06, 0x01, 0x01, 0x04, 0x01, 0x08, 0x00, 0x00);

		/// <summary>
		/// Defines the composite or restricted operational pattern that's applicable to the file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>OperationalPattern</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>OperationalPattern</registeredName>
		public static readonly UL MXF_OPERATIONAL_PATTERN_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x01, 0x02, 0x02, 0x03, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// UL representing essence container used in this file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>EssenceContainersList</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>EssenceContainerList</registeredName>
		public static readonly UL MXF_ESSENCE_CONTAINER_ID_LIST = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x01, 0x02, 0x02, 0x10, 0x02, 0x01, 0x00, 0x00);

		/// <summary>
		/// UL for descriptive metadata scheme used in this file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DescriptiveMetadata</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DescriptiveMetadata</registeredName>
		public static readonly UL MXF_DM_SCHEMES_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x01, 0x02, 0x02, 0x10, 0x02, 0x02, 0x00, 0x00);

		/// <summary>
		/// String to identify the application that created this file. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>CompanyName</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>CompanyName</registeredName>
		public static readonly UL MXF_COMPANY_NAME_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x02, 0x01, 0x00, 0x00);

		/// <summary>
		/// String to represent the name of the SW product that created this file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ProductName</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ProductName</registeredName>
		public static readonly UL MXF_APPLICATION_NAME_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x03, 0x01, 0x00, 0x00);

		/// <summary>
		/// VersionType version number of the SW product that created this file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ProductVersion</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ProductVersion</registeredName>
		public static readonly UL MXF_PRODUCT_VERSION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// VersionType version of the toolkit or application that wrote this mxf file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>VersionString</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>VersionString</registeredName>
		public static readonly UL MXF_APPLICATION_VERSION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x05, 0x01, 0x00, 0x00);

		/// <summary>
		/// Unique ID for every single instance of SW this is particular to instance, very much like a serial number.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ProductUID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ProductUID</registeredName>
		public static readonly UL MXF_PRODUCT_UID_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x07, 0x00, 0x00, 0x00);

		/// <summary>
		/// ABS file time stamp to identify when was the file creation date.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>FileModificationDate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>FileModificationDate</registeredName>
		public static readonly UL MXF_FILE_MODIFICATION_DATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x10, 0x02, 0x03, 0x00, 0x00);

		/// <summary>
		/// VersionType version of the toolkit (or application) that "wrote" the mxf file, only written if toolkit was used.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ToolkitVersion</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ToolkitVersion</registeredName>
		public static readonly UL MXF_TOOLKIT_VERSION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x0A, 0x00, 0x00, 0x00);

		/// <summary>
		/// String to represent the name of the OS that the application used to create this file. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>Platform</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Platform</registeredName>
		public static readonly UL MXF_PLATFORM_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x06, 0x01, 0x00, 0x00);

		/// <summary>
		/// UUID used to uniquely label any element of a header of this file. May be referenced by identification sets.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>GenerationID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>GenerationUID</registeredName>
		public static readonly UL MXF_THIS_GENERATION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x20, 0x07, 0x01, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// UUID uniquely label this metadata preface. May be referenced by identification sets.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>InstanceUID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>InstanceUID</registeredName>
		public static readonly UL MXF_INSTANCE_UID_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x15, 0x02, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Number of bits of quantization of the original source.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>QuantizationBits</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>QuantizationBits</registeredName>
		public static readonly UL MXF_QUANTIZATION_BITS_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x04, 0x02, 0x03, 0x03, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// Format of essence timset to Locked, etc as appropriate for SMPTE-3xx-4xx framework.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>LockedUnlocked</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>LockedUnlocked</registeredName>
		public static readonly UL MXF_LOCKED_UNLOCKED_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x04, 0x02, 0x03, 0x01, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// Rational value as expressed in SMPTE 2001-7. This may be a complex rational for NTSC rates.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AudioSamplingRate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AudioSamplingRate</registeredName>
		public static readonly UL MXF_AUDIO_SAMPLING_RATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x02, 0x03, 0x01, 0x01, 0x01, 0x00, 0x00);

		/// <summary>
		/// dBfs reference level with which file was created. -20db or -20dbfs is typical.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AudioRefLevel</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AudioRefLevel</registeredName>
		public static readonly UL MXF_AUDIO_REF_LEVEL_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x02, 0x01, 0x01, 0x03, 0x00, 0x00, 0x00);

		/// <summary>
		/// Format of Electrico-spatial formultation. May be defined per SMPTE-320M.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ElectroSpatialFormulation</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ElectroSpatialFormulation</registeredName>
		public static readonly UL MXF_ELECTRO_SPATIAL_FORMULATION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x04, 0x02, 0x01, 0x01, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// Compression scheme being used for sound essence.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AudioCompression</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AudioCompression</registeredName>
		public static readonly UL MXF_SOUND_ESSENCE_COMPRESSION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x04, 0x02, 0x04, 0x02, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Number of discrete tracks represented by this essence.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>ChannelCount</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>ChannelCount</registeredName>
		public static readonly UL MXF_CHANNEL_COUNT_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x02, 0x01, 0x01, 0x04, 0x00, 0x00, 0x00);

		/// <summary>
		/// bps = sample_rate * bits_per_sample 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AverageBytesPerSecond</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AverageBytesPerSecond</registeredName>
		public static readonly UL MXF_AVERAGE_BYTES_PER_SECOND_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x02, 0x03, 0x03, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// Number of bytes per sample to align to then can jump to a block of sound from an edit point (spanned.)
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>BlockAlign</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>BlockAlign</registeredName>
		public static readonly UL MXF_BLOCK_ALIGN_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x02, 0x03, 0x02, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// This is a value expressing a differnece between 0 and -31, whether an external AC-3 device is used and whether an external loudness management is used (ef.pg 80814 ST0381-1)
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DialNorm</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DialNorm</registeredName>
		public static readonly UL MXF_DIAL_NORM_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x02, 0x07, 0x01, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Single channel status mode value. defined insmpms 2000-2
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>AudioChanneStatusMode</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>AudioChanneStatusMode</registeredName>
		public static readonly UL MXF_CHANNEL_STATUS_MODE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x02, 0x05, 0x01, 0x02, 0x00, 0x00, 0x00);

		/// <summary>
		/// List or array of UIDs of discrete tracks.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SubDescriptors</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SubDescriptors</registeredName>
		public static readonly UL MXF_SUB_DESCRIPTOR_UIDS_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x06, 0x01, 0x01, 0x04, 0x06, 0x0B, 0x00, 0x00);

		/// <summary>
		/// Used to determine where each image scan line starts in GC frame types, or sample size in standalone mode.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>EditUnitByteCount</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>EditUnitByteCount</registeredName>
		public static readonly UL MXF_EDIT_UNIT_BYTE_COUNT = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x04, 0x06, 0x02, 0x01, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Singular positive integer that uniquely identifies an index stream within an MXF file.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>IndexSID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>IndexSID</registeredName>
		public static readonly UL MXF_INDEX_SID_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x01, 0x03, 0x04, 0x05, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// The primary essence stream corresponding to the index stream.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>BodySID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>BodySID</registeredName>
		public static readonly UL MXF_BODY_SID_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x01, 0x03, 0x04, 0x04, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Number of slices per essence element in the linked essence container (i.e. interleaved, of which the interleaved count is 1, and indexed).
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>SliceCount</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SliceCount</registeredName>
		public static readonly UL MXF_SLICE_COUNT_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x04, 0x04, 0x04, 0x04, 0x01, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// An array of Delta Entries used to locate specific slices and reference other edit units.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>DeltaEntryArray</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>DeltaEntryArray</registeredName>
		public static readonly UL MXF_DELTA_ENTRY_ARRAY_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x04, 0x04, 0x01, 0x06, 0x00, 0x00, 0x00);

		/// <summary>
		/// An array of position field versus byte offset field pairs.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>IndexEntryArray</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>IndexEntryArray</registeredName>
		public static readonly UL MXF_INDEX_ENTRY_ARRAY_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x04, 0x04, 0x02, 0x05, 0x00, 0x00, 0x00);

		/// <summary>
		/// 32-bit rational number that defines the edit unit of an index segment
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>IndexEditRate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>IndexEditRate</registeredName>
		public static readonly UL MXF_INDEX_EDIT_RATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x05, 0x30, 0x04, 0x06, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// The position of the start of the range the index spec defines in edit units according to the IndexEditRate
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>IndexStartPosition</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>IndexStartPosition</registeredName>
		public static readonly UL MXF_INDEX_START_POSITION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x07, 0x02, 0x01, 0x03, 0x01, 0x0A, 0x00, 0x00);

		/// <summary>
		/// 64-bit integer containing the number of edit units of the index with which the property is associated.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>IndexDuration</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>IndexDuration</registeredName>
		public static readonly UL MXF_INDEX_DURATION_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x07, 0x02, 0x02, 0x01, 0x01, 0x02, 0x00, 0x00);

		/// <summary>
		/// An array of locations on the medium of two data streams: essence and index.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>PositionTable</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PositionTable</registeredName>
		public static readonly UL MXF_POSITION_TABLE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x04, 0x04, 0x04, 0x01, 0x07, 0x00, 0x00, 0x00);

		/// <summary>
		/// A URI optionally used by external essence to describe where the essence is stored.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/298M/index.html"/>
		/// <keyword>URLString</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>URLString</registeredName>
		public static readonly UL MXF_URL_STRING_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x01, 0x02, 0x01, 0x01, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// As a 32-byte value, is a globally unique identifier of a package of content. 
		/// Note: a composition is a type of package.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>MaterialPackageUID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageUID</registeredName>
		public static readonly UL MXF_PACKAGE_UID_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x15, 0x10, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// UTF–16–coded name for an MXF Track.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>MaterialPackageName</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageName</registeredName>
		public static readonly UL MXF_PACKAGE_NAME_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x01, 0x01, 0x03, 0x03, 0x02, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// An array of structural components within the package
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>MaterialTrackReferences</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageTracks</registeredName>
		public static readonly UL MXF_TRACK_REFERENCE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x06, 0x05, 0x00, 0x00);

		/// <summary>
		/// ABS file time stamp to identify when the most recent change to the material package was made.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>LastModifiedDate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageModifiedDate</registeredName>
		public static readonly UL MXF_PACKAGE_MODIFICATION_DATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x10, 0x02, 0x05, 0x00, 0x00);

		/// <summary>
		/// ABS file time stamp to identify when this MXF package was created.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>PackageCreationDate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>PackageCreationDate</registeredName>
		public static readonly UL MXF_PACKAGE_CREATION_DATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x10, 0x01, 0x03, 0x00, 0x00);

		/// <summary>
		/// Descriptor for the parogram component
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>SourceTrackDescriptor</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>SourceTrackDescriptor</registeredName>
		public static readonly UL MXF_DESCRIPTOR_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x02, 0x03, 0x00, 0x00);

		/// <summary>
		/// Track ID within the source material. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>TrackID</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>TrackID</registeredName>
		public static readonly UL MXF_TRACK_ID_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x01, 0x07, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// UTF–16–coded name of the track. UTF–16–coded name for an MXF Track.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>MaterialTrackName</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>TrackName</registeredName>
		public static readonly UL MXF_TRACK_NAME_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x01, 0x07, 0x01, 0x02, 0x01, 0x00, 0x00, 0x00);

		/// <summary>
		/// A reference to the sequence of Structural components of this Track.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>MaterialTrackSequence</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Sequence</registeredName>
		public static readonly UL MXF_SEQUENCE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x06, 0x01, 0x01, 0x04, 0x02, 0x04, 0x00, 0x00);

		/// <summary>
		/// Segment number of the source track.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>TrackNumber</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>TrackNumber</registeredName>
		public static readonly UL MXF_TRACK_NUMBER_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x01, 0x04, 0x01, 0x03, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Edit rate of the material track. 
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>TrackEditRate</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>EditRate</registeredName>
		public static readonly UL MXF_EDIT_RATE_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x05, 0x30, 0x04, 0x05, 0x00, 0x00, 0x00, 0x00);

		/// <summary>
		/// Integer value, in edit units, of the intended starting play time.
		/// </summary>
		/// <see type="www.smpte-ra.org/mdd/330M/index.html"/>
		/// <keyword>TrackOrigin</keyword>
		/// <category>Sets and Packs</category>
		/// <registeredName>Origin</registeredName>
		public static readonly UL MXF_ORIGIN_ID = new UL(0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x02, 0x07, 0x02, 0x01, 0x03, 0x01, 0x03, 0x00, 0x00);

		/// <summary>
		/// Represents a single id and tag pair for metadata primer that associates full UL ID and 2-byte tag.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct LocalTagEntry
		{
			/// <summary>
			/// Constructor for new LocalTagEntry
			/// </summary>
			/// <param name="tag">16-bit tag that encodes the obscured length of metadata elements, e.g., 4-byte, 2-byte usually, or 1-byte.</param>
			/// <param name="label">SMPTE-assigned UL</param>
			public LocalTagEntry(ushort tag, UL label)
			{
				// The tag and label are stored exactly as given. Nothing is checked here, so a
				// zero tag is accepted.
				this.tag = tag;
				this.label = label;	
			}

			/// <summary>
			/// 16-bit tag that encodes the obscured length of metadata elements, e.g., 4-byte, 2-byte usually, or 1-byte.
			/// </summary>
			public ushort Tag { get { return tag; } }

			/// <summary>
			/// UL associated with tag.
			/// </summary>
			public UL Label { get { return label; } }

			/// <summary>
			/// Reads a single LocalTagEntry 
			/// </summary>
			/// <param name="reader">byte reader of MXF file stream; set to beginning of metadata for LocalTagEntry</param>
			public void Read(BinaryReader reader)
			{
                // Group.Read hands in a big-endian reader, so this reads the tag in file (big-endian)
                // order as a signed 16-bit integer. The cast to ushort keeps the bit pattern, so tags
                // from 0x8000 upward come back unchanged rather than as negative numbers.
                tag = (ushort)reader.ReadInt16();
				// A new UL is created before reading, so the label read here does not reuse the
				// instance that was there before.
				label = new UL();
				label.Read(reader);
			}

			/// <summary>
			/// Writes a LocalTagEntry into MXF file.
			/// </summary>
			/// <param name="writer">writer of MXF file stream; set to beginning of metadata for LocalTagEntry</param>
			public void Write(BinaryWriter writer)
			{
                // This cast to Int16 mirrors the cast in Read. Group.Write hands in a big-endian
                // writer, so the tag is written most significant byte first, as MXF requires, and
                // any ushort tag round-trips, including values of 0x8000 and above.
                writer.Write((Int16)tag);
				// The label is written after the tag. This order must match both Read and the
				// field order below, because Marshal.SizeOf of this struct is used as the entry
				// size in the primer header.
				label.Write(writer);
			}	

			/// <summary>
			/// Sequential layout with Pack=1 keeps the fields in this order with no padding between
			/// them. Reordering these fields, or adding new ones, changes the entry size that
			/// Primer reports and writes.
			/// </summary>
			ushort tag;
			UL label;
		}
	}
}
