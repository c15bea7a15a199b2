/*
 * Holds a fixed static table of video coding profiles. Each entry pairs a VideoFormat tag and
 * resolution enums with an identifier, a stored width and height, a frame value and two values
 * named unknown1 and unknown2. Profile is a read-only struct: every field is set in its
 * constructor and exposed only through getters. Interlaced entries store the height of one field
 * with a frame value of 2, and progressive entries store full height with 1. The class has no
 * instance state; only the DNxHD array carries data.
 */
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    public class Avid
    {
        /// <summary>
        /// Immutable once built; every property just returns the matching constructor argument.
        /// </summary>
        public struct Profile
        {
            private VideoFormat format;
            private HorizontalResolution horizontal;
            private VerticalResolution vertical;

            private uint identifier;
            private uint width;
            private uint height;
            /// <summary>
            /// 1 for progressive entries and 2 for interlaced ones in the table below.
            /// </summary>
            private uint frame;
            private uint unknown1;
            private uint unknown2;

            /// <summary>
            /// Constructor.
            /// </summary>
            public Profile(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, uint identifier, uint width, uint height, uint frame, uint unknown1, uint unknown2)
            {
                this.format = format;
                this.horizontal = horizontal;
                this.vertical = vertical;

                this.identifier = identifier;
                this.width = width;
                this.height = height;
                this.frame = frame;
                this.unknown1 = unknown1;
                this.unknown2 = unknown2;
            }

            public VideoFormat Format
            {
                get { return format; }
            }

            public HorizontalResolution Horizontal
            {
                get { return horizontal; }
            }

            public VerticalResolution Vertical
            {
                get { return vertical; }
            }

            public uint Identifier
            {
                get { return identifier; }
            }

            public uint Width
            {
                get { return width; }
            }

            public uint Height
            {
                get { return height; }
            }

            public uint Frame
            {
                get { return frame; }
            }

            public uint Unknown1
            {
                get { return unknown1; }
            }

            public uint Unknown2
            {
                get { return unknown2; }
            }
        }

        /// <summary>
        /// Does nothing; every useful member of Avid is static.
        /// </summary>
        public Avid()
        {
        }

        /// <summary>
        /// For interlaced rows, Height × Frame restores the full vertical resolution: 540 × 2 =
        /// 1080, 243 × 2 = 486 and 288 × 2 = 576. Unknown2 is constant within each resolution
        /// group: 5 for 1080p, 4 for 1080i, 6 for 720p and 1 for the last two rows. Identifier 160
        /// appears on both of those rows, so only Vertical tells them apart.
        /// </summary>
        public static Profile[] DNxHD = new Profile[]
        {
            new Profile(VideoFormat.Avdh, HorizontalResolution.S1920, VerticalResolution.p1080, 1235, 1920, 1080, 1, 0, 5), // DNxHD R1920X1080-1
            new Profile(VideoFormat.AVdh, HorizontalResolution.S1920, VerticalResolution.p1080, 1237, 1920, 1080, 1, 0, 5), // DNxHD R1920X1080-3
            new Profile(VideoFormat.Dn8h, HorizontalResolution.S1920, VerticalResolution.p1080, 1238, 1920, 1080, 1, 0, 5), // DNxHD R1920X1080-4
            new Profile(VideoFormat.Avdh, HorizontalResolution.S1920, VerticalResolution.i1080, 1241, 1920, 540, 2, 0, 4), // DNxHD C1920X1080-1
            new Profile(VideoFormat.AVdh, HorizontalResolution.S1920, VerticalResolution.i1080, 1242, 1920, 540, 2, 0, 4), // DNxHD C1920X1080-3
            new Profile(VideoFormat.Dn8h, HorizontalResolution.S1920, VerticalResolution.i1080, 1243, 1920, 540, 2, 0, 4), // DNxHD C1920X1080-4
            new Profile(VideoFormat.AVdh, HorizontalResolution.A1440, VerticalResolution.i1080, 1244, 1440, 540, 2, 0, 4), // DNxHD A1440X1080-3
            new Profile(VideoFormat.Avdh, HorizontalResolution.S1280, VerticalResolution.p720, 1250, 1280, 720, 1, 0, 6),  // DNxHD S1280X720-1
            new Profile(VideoFormat.Dn8h, HorizontalResolution.S1280, VerticalResolution.p720, 1251, 1280, 720, 1, 0, 6),  // DNxHD S1280X720-4
            new Profile(VideoFormat.AVdh, HorizontalResolution.S1280, VerticalResolution.p720, 1252, 1280, 720, 1, 0, 6),  // DNxHD S1280X720-3
            new Profile(VideoFormat.Dn8l, HorizontalResolution.S1920, VerticalResolution.p1080, 1253, 1920, 1080, 1, 0, 5), // DNxHD R1920X1080-5
            new Profile(VideoFormat.dvhd, HorizontalResolution.C720, VerticalResolution.i486, 160, 720, 243, 2, 0, 1),
            new Profile(VideoFormat.dvhd, HorizontalResolution.C720, VerticalResolution.i576, 160, 720, 288, 2, 0, 1),
        };
    }
}
