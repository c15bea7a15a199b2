/*
 * Names 16-bit local tag numbers for picture descriptor items. The SM values are below 0x8000, so
 * the standard fixes them for every file. The MPEG values sit in the dynamic range from 0x8000 up,
 * where a file's primer decides which number an item gets. Both classes hold only constants and
 * have no behaviour.
 */
namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// Static local tags of the picture essence descriptors (SMPTE 377M), as Writer.AddLocalTags
    /// enters them in the primer.
    /// </summary>
    public static class SM
    {
        /// <summary>
        /// The SM values fall into two runs by high byte. The first is 0x32, from
        /// PICTURE_ESSENCE_CODING to ACTIVE_FORMAT_DESCRIPTOR. The second is 0x33, from
        /// COMPONENT_DEPTH on.
        /// </summary>
        public const ushort PICTURE_ESSENCE_CODING = 0x3201;
        public const ushort STORED_HEIGHT = 0x3202;
        public const ushort STORED_WIDTH = 0x3203;
        public const ushort SAMPLED_HEIGHT = 0x3204;
        public const ushort SAMPLED_WIDTH = 0x3205;
        public const ushort SAMPLED_X_OFFSET = 0x3206;
        public const ushort SAMPLED_Y_OFFSET = 0x3207;
        public const ushort DISPLAY_HEIGHT = 0x3208;
        public const ushort DISPLAY_WIDTH = 0x3209;
        public const ushort DISPLAY_X_OFFSET = 0x320A;
        public const ushort DISPLAY_Y_OFFSET = 0x320B;
        public const ushort FRAME_LAYOUT = 0x320C;
        public const ushort VIDEO_LINE_MAP = 0x320D;
        public const ushort ASPECT_RATIO = 0x320E;
        public const ushort ALPHA_TRANSPARENCY = 0x320F;
        public const ushort CAPTURE_GAMMA = 0x3210;
        public const ushort IMAGE_ALIGNMENT_OFFSET = 0x3211;
        public const ushort FIELD_DOMINANCE = 0x3212;
        public const ushort IMAGE_START_OFFSET = 0x3213;
        public const ushort IMAGE_END_OFFSET = 0x3214;
        public const ushort SIGNAL_STANDARD = 0x3215;
        public const ushort STORED_F2_OFFSET = 0x3216;
        public const ushort DISPLAY_F2_OFFSET = 0x3217;
        public const ushort ACTIVE_FORMAT_DESCRIPTOR = 0x3218;
        /// <summary>
        /// Tags from here on share the 0x33 high byte, so code that groups tags by high byte sees
        /// them apart from the 0x32 run above.
        /// </summary>
        public const ushort COMPONENT_DEPTH = 0x3301;
        public const ushort HORIZONTAL_SUBSAMPLING = 0x3302;
        public const ushort COLOR_SITING = 0x3303;
        public const ushort BLACK_REFERENCE_LEVEL = 0x3304;
        public const ushort WHITE_REFERENCE_LEVEL = 0x3305;
        public const ushort COLOR_RANGE = 0x3306;
        public const ushort PADDING_BITS = 0x3307;
        public const ushort VERTICAL_SUBSAMPLING = 0x3308;
        public const ushort ALPHA_SAMPLE_DEPTH = 0x3309;
        public const ushort REVERSED_BYTE_ORDER = 0x330B;
    }

    /// <summary>
    /// Local tags of the MPEG-2 video descriptor items (SMPTE 381M). Their tags are dynamic:
    /// each file's primer maps them; these are the numbers this code reads them under.
    /// </summary>
    public static class MPEG
    {
        /// <summary>
        /// The ten MPEG values run consecutively from 0x8001 to 0x800A. Every one has the 0x8000
        /// bit set, which keeps them apart from all SM values, none of which reach 0x3400.
        /// </summary>
        public const ushort SINGLE_SEQUENCE = 0x8001;
        public const ushort CONST_B_FRAMES = 0x8002;
        public const ushort CODED_CONTENT_TYPE = 0x8003;
        public const ushort LOW_DELAY = 0x8004;
        public const ushort CLOSED_GOP = 0x8005;
        public const ushort IDENTICAL_GOP = 0x8006;
        public const ushort MAX_GOP = 0x8007;
        public const ushort B_PICTURES_COUNT = 0x8008;
        public const ushort PROFILE_AND_LEVEL = 0x8009;
        public const ushort BIT_RATE = 0x800A;
    }
}
