/*
 * Picks a clip converter by file extension and turns a dropped or named media file into a ClipBase
 * with start and end timecodes. The static CreateConverter overloads map .ESSENCE, .MXF and .MOV,
 * in any letter case, to a concrete subclass. That subclass's GetParamsFromFile reads the file and
 * reports video, audio, start timecode and duration. GetClipFromFile calls it and builds the clip,
 * and the two public GetClipBase methods feed it a path taken from a drag-and-drop payload or a
 * file name. The static GetVideoParams helpers sniff a raw frame's leading bytes and map codec
 * header fields to a Video description.
 */
using System;
using System.Windows;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using System.ComponentModel;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Obratia.Soa;

namespace Obratia.Soa.Application.Pipeline.Converters
{
    [Description("TODO: Split the utility methods into a separate, static class")]
    public abstract class BaseClipConverter
    {
        /// <summary>
        /// Extensions are stored upper-case because every comparison upper-cases the path's
        /// extension first; subclasses reuse them to validate their input.
        /// </summary>
        protected static string ESSENCEEXTENSION = ".ESSENCE";
        protected static string QTEXTENSION = ".MOV";
        protected static string MXFEXTENSION = ".MXF";

        /// <summary>
        /// Only the first path in a file-drop payload is considered; a payload with no file list or
        /// an empty one yields null, as does an unrecognised extension further on.
        /// </summary>
        public static BaseClipConverter CreateConverter(IDataObject data)
        {
            // The as-cast turns a payload of another type into null rather than throwing.
            string[] fileNames = data.GetData(DataFormats.FileDrop) as string[];

            if ((fileNames == null) || (fileNames.Length == 0))
                return null;

            return CreateConverter(fileNames[0]);
        }

        /// <summary>
        /// Chooses the subclass from the extension alone, without opening the file; for example
        /// "clip.mov" gives ".MOV" and a QtToClipConverter, while a path with no extension gives an
        /// empty string and null.
        /// </summary>
        public static BaseClipConverter CreateConverter(string filePath)
        {
            if (filePath == null)
                return null;

            if (System.IO.Path.GetExtension(filePath).ToUpper() == ESSENCEEXTENSION)
            {
                return new EssenceToClipConverter();
            }

            if (System.IO.Path.GetExtension(filePath).ToUpper() == MXFEXTENSION)
            {
                return new MxfToClipConverter();
            }

            if (System.IO.Path.GetExtension(filePath).ToUpper() == QTEXTENSION)
            {
                return new QtToClipConverter();
            }

            return null;
        }

        /// <summary>
        /// Subclasses read the file and set all four out values. A null startTimeCode is allowed
        /// and GetClipFromFile replaces it. The duration is added to the start to form the end, and
        /// throwing makes GetClipFromFile return null.
        /// </summary>
        public abstract void GetParamsFromFile(string filePath,
                                               out Video video,
                                               out Audio audio,
                                               out TimeCode startTimeCode,
                                               out long duration);

        /// <summary>
        /// Reads a big-endian 32-bit value from bytes 40 to 43 and maps each listed value to a
        /// format and resolution; any other value gives null. The frame must be at least 44 bytes
        /// long.
        /// </summary>
        public static Video GetVideoParamsFromDnxHDFrame(byte[] frame)
        {
            Video video = null;

            // Example: bytes 40 to 43 equal to 00 00 04 D5 give 0x4D5, which selects V246P8 at
            // 1920 by 1080p.
            int ci = (frame[40] << 24) | (frame[41] << 16) | (frame[42] << 8) | frame[43];

            // The cases fall into four formats, V246P8, V246WS, V246TC and V246AF, each paired
            // with a resolution; FrameRate is left at 0 in every case here.
            switch (ci)
            {
                    // 1237
                case (0x4d5):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246P8,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080p
                        };
                        break;
                    }

                    // 1242
                case (0x4da):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246P8,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080i
                        };
                        break;
                    }

                    // 1244
                case (0x4dc):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246P8,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1440,
                            VerticalResolution = VerticalResolution.Vert1080i
                        };
                        break;
                    }

                    // 1252
                case (0x4e4):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246P8,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1280,
                            VerticalResolution = VerticalResolution.Vert720p
                        };
                        break;
                    }

                    // 1238
                case (0x4d6):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246WS,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080p
                        };
                        break;
                    }

                    // 1243
                case (0x4db):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246WS,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080i
                        };
                        break;
                    }

                    // 1251
                case (0x4e3):
                    {
                        video = new Video()
                        {
                            Format = VideoFormat.V246WS,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1280,
                            VerticalResolution = VerticalResolution.Vert720p
                        };
                        break;
                    }

                    // 1253
                case (0x4e5): {
                        video = new Video()
                        {
                            Format = VideoFormat.V246TC,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080p
                        };

                        break;
                    }

                    // 1235
                case (0x4d3): {
                        video = new Video()
                        {
                            Format = VideoFormat.V246AF,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080p
                        };
                        break;
                    }

                    // 1241
                case (0x4d9): {
                        video = new Video()
                        {
                            Format = VideoFormat.V246AF,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1920,
                            VerticalResolution = VerticalResolution.Vert1080i
                        };
                        break;
                    }

                    // 1250
                case (0x4e2): {
                        video = new Video()
                        {
                            Format = VideoFormat.V246AF,
                            FrameRate = 0,
                            HorizontalResolution = HorizontalResolution.Horiz1280,
                            VerticalResolution = VerticalResolution.Vert720p
                        };
                        break;
                    }
            }

            return video;
        }

        /// <summary>
        /// Reads the width from bytes 16 and 17 and the height from bytes 18 and 19, both
        /// big-endian, and returns a Video carrying only the resolution, leaving Format and
        /// FrameRate unset. Only 960 or 1280 by 720 and 1440 or 1920 by 1080 are recognised; any
        /// other size gives null.
        /// </summary>
        public static Video GetVideoParamsFromProResFrame(byte[] frame)
        {
            Video video = null;

            // Example: bytes 16 to 19 equal to 07 80 04 38 give 1920 by 1080.
            int hResolution = (frame[16] << 8) + frame[17];
            int vResolution = (frame[18] << 8) + frame[19];

            // This is bits 2 and 3 of byte 20, giving 0 to 3. The values 1 and 2 are read as
            // interlaced, and 0 and 3 give progressive.
            int framerate_profile = (frame[20] & 0x0C) >> 2; 


            switch (vResolution)
            {
                // The 720-line sizes are always marked progressive; framerate_profile is not
                // consulted here.
                case (720): {
                        switch (hResolution)
                        {
                            case (960):
                                {
                                    video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz960,
                                        VerticalResolution = VerticalResolution.Vert720p
                                    };
                                    break;
                                }

                            case (1280): {
                                    video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz1280,
                                        VerticalResolution = VerticalResolution.Vert720p
                                    };
                                    break;
                                }
                        }
                        break;
                    }

                // For 1080 lines the profile value chooses between interlaced and progressive. For
                // example, byte 20 = 0x04 gives profile 1 and Vert1080i, while 0x0C gives profile
                // 3 and Vert1080p.
                case (1080): {
                        switch (hResolution)
                        {
                            case (1440):
                                {
                                    video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz1440,
                                        VerticalResolution = (framerate_profile == 1 || framerate_profile == 2)
                                                                    ? VerticalResolution.Vert1080i 
                                                                    : VerticalResolution.Vert1080p 
                                    };
                                    break;
                                }

                            case (1920): {
                                    video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz1920,
                                        VerticalResolution = (framerate_profile == 1 || framerate_profile == 2)
                                                                    ? VerticalResolution.Vert1080i
                                                                    : VerticalResolution.Vert1080p
                                    };
                                    break;
                                }
                        }
                        break;
                    }
            }

            return video;
        }

        public static Video GetVideoParamsFromMpeg2Frame(byte[] frame)
        {
            Video video = null;

            return video;
        }

        /// <summary>
        /// Reads byte 5 and byte 451, so the frame must be at least 452 bytes long. Bit 0x20 of
        /// byte 451 chooses the 50 branch (25 or 50 fps) over the other branch (29.97 or 59.94
        /// fps). Its low five bits then choose between two listed signal types and a default
        /// standard-definition layout.
        /// </summary>
        public static Video GetVideoParamsFromDvFrame(byte[] frame)
        {
            Video video = null;
            byte DSF = frame[5];

            // pal is true when the low nibble of byte 5 is 9; it only affects the Format of the
            // default case in the 50 branch.
            bool pal = ((DSF & 0x0f) == 0x09);

            byte STYPE = frame[451];
            // Example: byte 451 = 0x34 sets IS_50 and leaves signal type 0x14, giving 1440 by
            // 1080i at 25 fps.
            bool IS_50 = (STYPE & 0x20) == 0x20;
            int signalType = STYPE & 0x1F;

            if (IS_50)
            {
                switch (signalType)
                {
                    case (0x14): {
                            video =  new Video()
                                   {
                                       HorizontalResolution = HorizontalResolution.Horiz1440,
                                       VerticalResolution = VerticalResolution.Vert1080i,
                                       FrameRate = 25,
                                       Format = VideoFormat.Dvcpro50_1080i
                                   };
                            break;
                        }

                    case (0x18): {
                            video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz960,
                                        VerticalResolution = VerticalResolution.Vert720p,
                                        FrameRate = 50,
                                        Format = VideoFormat.Dvcpro100_1080
                                    };
                            break;
                        }

                    default: {
                            video = new Video() 
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz720,
                                        VerticalResolution =  VerticalResolution.Vert576i,
                                        FrameRate =  25,
                                        Format = pal 
                                                 ? VideoFormat.HD___422PNB
                                                 : VideoFormat.V16422HP
                                        
                                    };
                            break;
                        }
                }
            }
            else
            {
                // Example: byte 451 = 0x18 clears IS_50 and gives signal type 0x18, so this branch
                // returns 960 by 720p at 59.94 fps.
                switch (signalType)
                {
                    case (0x14): {
                            video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz1280Anamorphic,
                                        VerticalResolution = VerticalResolution.Vert1080i,
                                        FrameRate =  29.97,
                                        Format =  VideoFormat.Dvcpro50_1080i60
                                    };
                            break;
                        }

                    case (0x18): {
                            video = new Video()
                                    {
                                        HorizontalResolution = HorizontalResolution.Horiz960,
                                        VerticalResolution = VerticalResolution.Vert720p,
                                        FrameRate = 59.94,
                                        Format = VideoFormat.Dvcpro100_1080p60
                                    };
                            break;
                        }

                    default: {
                            video = new Video()
                                    {
                                        HorizontalResolution =  HorizontalResolution.Horiz720,
                                        VerticalResolution = VerticalResolution.Vert480i,
                                        FrameRate =  29.97,
                                        Format =  VideoFormat.HD___422PNBWide
                                    };
                            break;
                        }
                }
            }
            

            return video;
        }

        /// <summary>
        /// Checks four byte signatures in turn and passes the frame to the matching parser; null
        /// comes back when none match. The checks do not stop at the first hit, so if two match,
        /// the later one's result replaces the earlier one. The frame must be at least 8 bytes long
        /// for the checks, and longer for the chosen parser.
        /// </summary>
        public static Video GetVideoParamsFromFrame(byte[] frame)
        {
            Video video = null;
            
            //DNxHD signature check
            if (frame[0] == 0x00 && frame[1] == 0x00 && frame[2] == 0x02 && frame[3] == 0x80 && frame[4] == 0x01)
            {
                video = GetVideoParamsFromDnxHDFrame(frame);
            }

            //DV signature check
            if (frame[0] == 0x1f && frame[1] == 0x07 && frame[2] == 0x00)
            {
                video =  GetVideoParamsFromDvFrame(frame);
            }

            //ProRes signature
            if (frame[4] == 'i' && frame[5] == 'c' && frame[6] == 'p' && frame[7] == 'f')
            {
                video = GetVideoParamsFromProResFrame(frame);
            }

            //Mpeg2 check
            if (frame[0] == 0x00 && frame[1] == 0x00 && frame[2] == 0x01 && frame[3] == 0xB3)
            {
                video = GetVideoParamsFromMpeg2Frame(frame);
            }

            return video;
        }

        /// <summary>
        /// Takes the first dropped path and builds a clip from it. Unlike GetClipBaseFromFileName
        /// it does not check that the file exists, so a missing file is left to GetParamsFromFile
        /// and the catch in GetClipFromFile, which gives null.
        /// </summary>
        public ClipBase GetClipBaseFromDataObject(IDataObject data, out Video video, out Audio audio)
        {
            // The out values are assigned first so that every early return leaves them null.
            video = null;
            audio = null;

            string[] fileNames = data.GetData(DataFormats.FileDrop) as string[];

            if ((fileNames == null) || 
                (fileNames.Length == 0) || 
                (fileNames[0] == null))
                return null;

            return GetClipFromFile(fileNames[0], out video, out audio);

        }

        /// <summary>
        /// Returns null without calling the converter when the name is null, empty, or not an
        /// existing file.
        /// </summary>
        public ClipBase GetClipBaseFromFileName(string fileName,
                                                out Video video,
                                                out Audio audio)
        {
            video = null;
            audio = null;
            ClipBase clipBase = null;

            if ((!string.IsNullOrEmpty(fileName)) && (System.IO.File.Exists(fileName)))
                clipBase = GetClipFromFile(fileName, out video, out audio);

            return clipBase;
        }

        /// <summary>
        /// Runs the subclass's GetParamsFromFile, then builds a ClipBase whose Path is the file,
        /// whose LegacyTitle is the file name without its extension, and whose End is Start plus
        /// duration. Any exception from reading or building is caught and turns into a null clip.
        /// </summary>
        protected ClipBase GetClipFromFile(string fileName, out Video video, out Audio audio)
        {
            TimeCode startTimeCode;
            long duration = 0;
            // The out parameters must be assigned before the try so that the catch can return
            // without leaving them unassigned.
            audio = null;
            video = null;

            try
            {
                GetParamsFromFile(fileName, out video, out audio, out startTimeCode, out duration);

                // A converter that finds no timecode reports null, and a new TimeCode(29.97, true)
                // is used instead so that Start and End can still be built.
                if (startTimeCode == null)
                    startTimeCode = new TimeCode(29.97, true);

                // End gets a clone of the start timecode, so adding the duration below changes End
                // without moving Start.
                ClipBase clipBase =
                    new ClipBase
                    {
                        Path = fileName,
                        LegacyTitle = System.IO.Path.GetFileNameWithoutExtension(fileName),
                        Start = new Field<TimeCode>(startTimeCode),
                        End = new Field<TimeCode>(startTimeCode.Clone())
                    };

                // The long duration is narrowed to int before it is added to End's value.
                clipBase.End.Value += (int)duration;

                return clipBase;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
