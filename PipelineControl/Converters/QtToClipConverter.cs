/*
 * Reads a QuickTime/MP4 file's track structure and fills in the video format, resolution and frame
 * rate, the audio channel count, format and sample rate, the start timecode, and the duration in
 * frames. GetParamsFromFile opens the file read-only, parses the movie with Reader and walks every
 * track, branching on media type. Video tracks go through GetVideo first; the two resolution
 * helpers then fill in only what GetVideo left Unknown. The first timecode sample is read straight
 * from the same open stream, so that step must stay inside the using block. When no timecode track
 * is found, a start timecode is built from the video frame rate instead.
 */
using System;
using System.ComponentModel;
using System.IO;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mp4;
using Obratia.Soa.Media.Mp4.Avid;
using Obratia.Soa.Media.Mp4.Apple;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.Converters
{
    [Description("TODO: Split the utility methods into a separate, static class")]
    public class QtToClipConverter
        : BaseClipConverter
    {
        #region Methods
        public override void GetParamsFromFile( string filePath, out Video video, out Audio audio, out TimeCode startTimeCode, out long duration )
        {
            // A null, empty or missing path is rejected before any out parameter is assigned, so
            // the caller gets no partial results.
            if ( string.IsNullOrEmpty( filePath ) || !File.Exists( filePath ) )
                throw new ArgumentException( string.Format( "filePath does not exist: {0}", filePath ) );

            // Init OUT PARAMS
            video = new Video();
            audio = new Audio { Channels = 0 };
            startTimeCode = null;
            duration = 0;

            Reader reader = new Reader();           // NOT DISPOSABLE

            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing.
            using ( FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
            {
            Movie movie = reader.ReadMovie( fileStream );
            // Tracks are visited in index order. A later video track overwrites the video settings
            // and duration from an earlier one, while audio channels accumulate across sound
            // tracks.
            for ( int i = 0; i < movie.TrackCount; i++ )
            {
                Track track = movie.GetTrack( i );
                if ( track != null )
                {
                    Media.Mp4.Media media = track.Media;
                    if ( media != null )
                    {
                        if ( media.MediaType == Media.Mp4.Media.VideoMediaType )
                        {
                            video = GetVideo( media );
                            // The rate is the media time scale divided by the duration of sample
                            // 1. For example, 24000 / 1001 gives 23.976..., which the F3 format
                            // rounds to "23.976" before parsing it back. The value is used only
                            // when GetVideo left FrameRate at 0.
                            var frameRate = ( double ) media.TimeScale/ ( double ) media.GetSampleDuration( 1 );
                            if ( video.FrameRate == 0 )
                                video.FrameRate = double.Parse( frameRate.ToString( "F3" ) );

                            // Find proper Time Scale for 23.98
                            if ( video.FrameRate == 23.98 )
                            {
                                video.FrameRate = 23.976;
                            }

                            // The helpers run only for a resolution the codec did not already
                            // imply, so values set in GetVideo take precedence over ones guessed
                            // from the frame size.
                            if ( video.HorizontalResolution == HorizontalResolution.Unknown )
                                video.HorizontalResolution = GetVideoHorizontalResolution( media );
                            if ( video.VerticalResolution == VerticalResolution.Unknown )
                                video.VerticalResolution = GetVideoVerticalResolution( media );
                            // Duration starts as the video sample count, that is, the number of
                            // frames.
                            duration = media.SampleCount;
                            // HACK to handle missing edits
                            long veditDuration = ( long )Math.Ceiling( ( ( double )movie.Duration * video.FrameRate / ( double )movie.TimeScale ) );
                            // The movie duration, in movie time units, is converted to frames and
                            // rounded up. For example, Duration 6000 at TimeScale 600 is 10 s; at
                            // 23.976 fps that is 239.76, which rounds up to 240. The smaller of
                            // this and the sample count is kept, so samples past the movie's
                            // playing length are not counted.
                            if ( veditDuration < duration )
                                duration = veditDuration;
                        }
                        if ( media.MediaType == Media.Mp4.Media.SoundMediaType )
                        {
                            // The first sample description supplies the sound parameters, and its
                            // data format code becomes the AudioFormat value directly.
                            SoundDescription soundDescription = media.GetSampleDescription( 0 ) as SoundDescription;

                            // Two mono sound tracks give 2 channels. Format and sample rate,
                            // however, come from whichever sound track is processed last.
                            audio.Channels = audio.Channels + soundDescription.Channels;
                            audio.Format = ( AudioFormat )soundDescription.DataFormat.Value;
                            // HACK to handle little-endian QT AIFF format
                            SoundDescriptionV1 qtSoundDescription = soundDescription as SoundDescriptionV1;
                            if ( qtSoundDescription != null )
                            {
                                // Only version-1 sound descriptions are checked for the
                                // decompression-parameters extension. When that extension marks
                                // the samples little-endian, twos becomes sowt and in24 becomes
                                // _42in.
                                var adp = soundDescription.Extensions.Find( e => e.Type == 2002876005 ) as AudioDecompressionParams;  //=='wave'
                                // Any exception from the endian check is swallowed, which leaves
                                // the format as read from the description.
                                try
                                {
                                    if ( adp != null && adp.HasEndian && adp.LittleEndian )
                                    {
                                        if ( audio.Format == AudioFormat.twos )
                                            audio.Format = AudioFormat.sowt;
                                        if ( audio.Format == AudioFormat.in24 )
                                            audio.Format = AudioFormat._42in;
                                    }
                                }
                                catch ( Exception )
                                { }
                            }

                            // The cast drops any fractional part of the sample rate; for example,
                            // 22254.5 becomes 22254.
                            audio.SampleRate = ( int )soundDescription.SampleRate;
                        }
                        if ( media.MediaType == Media.Mp4.Media.TimeCodeMediaType )
                        {
                            // The timecode description is looked up through the index recorded for
                            // sample 0, not assumed to sit at position 0.
                            int sampleDescriptionIndex = media.GetSampleDescriptionIndex( 0 );
                            Media.Mp4.Apple.TimeCodeDescription timeCodeDescription = media.GetSampleDescription( sampleDescriptionIndex ) as Media.Mp4.Apple.TimeCodeDescription;

                            // Seeking here moves the shared stream's position to the first
                            // timecode sample's offset in the file.
                            long sampleOffset = media.GetSampleOffset( 0 );   
                            fileStream.Seek( sampleOffset, SeekOrigin.Begin );  // Go to tmcd data

                            byte[] tcBytes = new byte[4];
                            fileStream.Read( tcBytes, 0, 4 );

                            // The four bytes are assembled big-endian into a frame count. For
                            // example, bytes 00 01 5F 90 give 0x00015F90 = 90000 total frames.
                            startTimeCode = new TimeCode
                                ( timeCodeDescription.TimeScale,
                                  timeCodeDescription.FrameDuration,
                                  timeCodeDescription.Modulus,
                                  timeCodeDescription.DropFrame )
                            { TotalFrames = (long) (tcBytes[3] + ( tcBytes[2] << 8 ) + ( tcBytes[1] << 16 ) + ( tcBytes[0] << 24 )) };
                            // With an edit list, the first record's Time divided by FrameDuration
                            // is added as a frame offset. For example, Time 2002 with
                            // FrameDuration 1001 moves the start 2 frames later.
                            if ( track.Edit != null ) 
                            {
                                // Do proper conversion as needed for TCC-1272
                                EditList.Record record = track.Edit.EditList[0];
                                if ( record != null )
                                    startTimeCode = startTimeCode + ( int ) ( record.Time / timeCodeDescription.FrameDuration );
                            }
                        }
                    }
                }
            }
            }
            // Backup position used for AVID raw codecs
            if ( startTimeCode == null )
            {
                // QT calls, hours, mins, seconds, and frames, "frames"
                // frameduration = 1, 
                // Need Counting mode for dropframe issue for 29.97
                startTimeCode = new TimeCode( video.FrameRate, video.FrameRate > 29 && !( Math.Floor( video.FrameRate ) == Math.Ceiling( video.FrameRate ) ) );
            }
        }
        /// <summary>
        /// Maps the first image description's data format code onto VideoFormat, and for some
        /// codecs also sets the format and frame size the codec implies; frame rate is not set
        /// here. Any failure, including a missing image description, is rethrown wrapped in an
        /// Exception with a message.
        /// </summary>
        private Video GetVideo( Media.Mp4.Media media )
        {
            var retVal = new Video();
            try
            {
                var vidDesc = media.GetSampleDescription( 0 ) as ImageDescription;
                if ( vidDesc == null )
                    throw new OutOfMemoryException( "Unable to allocate sample description" );
                retVal.Format = ( VideoFormat )vidDesc.DataFormat.Value;
                switch ( retVal.Format )
                {
                    // The dvc and xmp2 codes are renamed; resolution is left for the caller's
                    // helpers.
                    case VideoFormat.dvc:
                        retVal.Format = VideoFormat.dvpn;
                        break;
                    case VideoFormat.xmp2:
                        retVal.Format = VideoFormat.mp4v;
                        break;
                    // For AVdn, the Identifier of the codec's resolution extension picks the
                    // format and frame size. With no such extension or an unlisted identifier, the
                    // format stays AVdn and the resolution is untouched.
                    case VideoFormat.AVdn:
                        var resolution = vidDesc.Extensions.Find( e => e.Type == 1095910739 ) as Resolution;    //=='AVdh'
                        if ( resolution != null )
                        switch ( resolution.Identifier )
                        {
                            case 1235:
                                retVal.VerticalResolution = VerticalResolution._1080;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                retVal.Format = VideoFormat.V8_1080i25;
                                break;
                            case 1237:
                                retVal.Format = VideoFormat.V9_1080i60;
                                retVal.VerticalResolution = VerticalResolution._1080;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                break;
                            case 1238:
                                retVal.Format = VideoFormat.V9_1080i50;
                                retVal.VerticalResolution = VerticalResolution._1080;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                break;
                            case 1241:
                                retVal.Format = VideoFormat.V8_1080i25;
                                retVal.VerticalResolution = VerticalResolution._1080i;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                break;
                            case 1242:
                                retVal.Format = VideoFormat.V9_1080i60;
                                retVal.VerticalResolution = VerticalResolution._1080i;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                break;
                            case 1243:
                                retVal.Format = VideoFormat.V9_1080i50;
                                retVal.VerticalResolution = VerticalResolution._1080i;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                break;
                            case 1244:
                                retVal.Format = VideoFormat.V9_1080i60;
                                retVal.VerticalResolution = VerticalResolution._1080i;
                                retVal.HorizontalResolution = HorizontalResolution._1440;
                                break;
                            case 1250:
                                retVal.Format = VideoFormat.V8_1080i25;
                                retVal.VerticalResolution = VerticalResolution._720;
                                retVal.HorizontalResolution = HorizontalResolution._1280;
                                break;
                            case 1251:
                                retVal.Format = VideoFormat.V9_1080i50;
                                retVal.VerticalResolution = VerticalResolution._720;
                                retVal.HorizontalResolution = HorizontalResolution._1280;
                                break;
                            case 1252:
                                retVal.Format = VideoFormat.V9_1080i60;
                                retVal.VerticalResolution = VerticalResolution._720;
                                retVal.HorizontalResolution = HorizontalResolution._1280;
                                break;
                            case 1253:
                                retVal.VerticalResolution = VerticalResolution._1080;
                                retVal.HorizontalResolution = HorizontalResolution._1920;
                                retVal.Format = VideoFormat.V8_1080i30;
                                break;
                        }
                        break;
                    // Each DVCProHD format carries a fixed coded frame size. DVCProHD_1080p24 sets
                    // none here, so the caller derives its size from the frame dimensions.
                    case VideoFormat.DVCProHD_1080i50:
                        retVal.VerticalResolution = VerticalResolution._1080i;
                        retVal.HorizontalResolution = HorizontalResolution._1440;
                        break;
                    case VideoFormat.DVCProHD_1080i60:
                        retVal.VerticalResolution = VerticalResolution._1080i;
                        retVal.HorizontalResolution = HorizontalResolution._1280Anamorphic;
                        break;
                    case VideoFormat.DVCProHD_1080p25:
                        retVal.VerticalResolution = VerticalResolution._1080;
                        retVal.HorizontalResolution = HorizontalResolution._1440;
                        break;
                    case VideoFormat.DVCProHD_1080p30:
                        retVal.VerticalResolution = VerticalResolution._1080;
                        retVal.HorizontalResolution = HorizontalResolution._1280Anamorphic;
                        break;
                    case VideoFormat.DVCProHD_720p60:
                    case VideoFormat.DVCProHD_720p50:
                        retVal.VerticalResolution = VerticalResolution._720;
                        retVal.HorizontalResolution = HorizontalResolution._960;
                        break;
                    case VideoFormat.DVCProHD_1080p24:
                        break;
                }
            }
            catch ( Exception e )
            {
                throw new Exception( "Could not get the movie's video paramaters", e );
            }
            return retVal;
        }
        /// <summary>
        /// Maps the coded height of the first image description to VerticalResolution; heights not
        /// listed give Unknown. Failures are rethrown wrapped with a message.
        /// </summary>
        private VerticalResolution GetVideoVerticalResolution( Media.Mp4.Media media )
        {
            VerticalResolution retVal = VerticalResolution.Unknown;
            try
            {
                var vidDesc = media.GetSampleDescription( 0 ) as ImageDescription;
                if ( vidDesc == null )
                    throw new OutOfMemoryException( "Unable to allocate sample description" );

                var fieldInfo = vidDesc.Extensions.Find( e => e.Type == 1718183276 ) as FieldInfo;  //=='fiel'
                switch ( vidDesc.Height )
                {
                    case 240:
                        retVal = VerticalResolution._240;
                        break;
                    case 288:
                        retVal = VerticalResolution._288;
                        break;
                    case 480:
                        retVal = VerticalResolution._480;
                        break;
                    case 486:
                        retVal = VerticalResolution._486;
                        break;
                    case 576:
                        retVal = VerticalResolution._576;
                        break;
                    case 1080:
                        // At 1080 lines, progressive is reported only when a field-info extension
                        // is present and does not say interlaced. A missing extension counts as
                        // interlaced.
                        retVal = fieldInfo == null || fieldInfo.Fields == FieldInfo.QTFrameFields.Interlaced ? VerticalResolution._1080i : VerticalResolution._1080;
                        break;
                    case 720:
                        retVal = VerticalResolution._720;
                        break;
                }
            }
            catch ( Exception e )
            {
                throw new Exception( "Could not get the movie's vertical resolution", e );
            }
            return retVal;
        }
        /// <summary>
        /// Maps the coded width to HorizontalResolution, using the pixel aspect ratio (1:1 when
        /// absent) to tell 16:9 frames apart at widths 320 and 720. Widths not listed give Unknown.
        /// </summary>
        private HorizontalResolution GetVideoHorizontalResolution( Media.Mp4.Media media )
        {
            var retVal = HorizontalResolution.Unknown;
            try
            {
                var vidDesc = media.GetSampleDescription( 0 ) as ImageDescription;
                if ( vidDesc == null )
                    throw new OutOfMemoryException( "Unable to allocate sample description" );

                PixelAspectRatio pixelAspectRatio = vidDesc.Extensions.Find( e => e.Type == 1885434736 ) as PixelAspectRatio; //== 'pasp'
                uint horz = pixelAspectRatio == null ? 1 : pixelAspectRatio.HorizontalSpacing;
                uint vert = pixelAspectRatio == null ? 1 : pixelAspectRatio.VerticalSpacing;

                switch ( vidDesc.Width )
                {
                    case 320:
                        // The comparison holds exactly when the display aspect is 16:9. For
                        // example, 320x240 with 4:3 pixels gives 11520 on both sides, so _426;
                        // square pixels give 2880 against 3840, so _320.
                        retVal = ( int ) horz*vidDesc.Width * 9 == ( int ) vert*vidDesc.Height * 16 ? HorizontalResolution._426 : HorizontalResolution._320;
                        break;
                    case 384:
                        retVal = HorizontalResolution._384;
                        break;
                    case 720:
                        // A 486-line frame is compared as 480. For example, 720x480 with 32:27
                        // pixels gives 207360 on both sides, so _720; any other aspect gives _704.
                        int height = vidDesc.Height;
                        if ( height == 486 )
                            height = 480;
                        retVal = (int) horz*vidDesc.Width*9 == (int) vert*height*16 ? HorizontalResolution._720 : HorizontalResolution._704;
                        break;
                    case 960:
                        retVal = HorizontalResolution._960;
                        break;
                    case 1280: 
                        // Width 1280 counts as plain 1280 only when the horizontal spacing is 1 or
                        // equals the vertical spacing, and the height is not 1080. A 1280x1080
                        // frame is always anamorphic.
                        retVal = ( horz == 1 || horz == vert ) && vidDesc.Height != 1080? HorizontalResolution._1280 : HorizontalResolution._1280Anamorphic;
                        break;
                    case 1440:
                        retVal = HorizontalResolution._1440;
                        break;
                    case 1920:
                        retVal = HorizontalResolution._1920;
                        break;
                }
            }
            catch ( Exception e)
            {
                throw new Exception( "Could not get the movie's horizontal resolution", e  );
            }
            return retVal;
        }
        #endregion Methods
    }
}
