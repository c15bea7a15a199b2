/*
 * Declares QuickTime calls for importing data into movies, for driving the standard compression
 * dialogs and their stored settings, and for converting between track times, media times, frame
 * numbers and timecodes. SCComponent uses the settings calls. SCGetSettingsAsAtomContainer hands
 * back a handle that the caller must dispose, and SCSetSettingsFromAtomContainer reads from a
 * handle the caller owns.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class QuickTimeComponents
    {
        // Method(s)
        [DllImport("QTMLClient.dll", EntryPoint = "MovieImportDataRef")]
        public static extern ComponentResult MovieImportDataRef(
            IntPtr component,
            IntPtr reference,
            OSType type,
            IntPtr movie,
            IntPtr track,
            out IntPtr outTrack,
            int time,
            out int duration,
            MovieImportFlags flags,
            out MovieImportFlags outFlags);

        /// <summary>
        /// The delegate is handed to native code, so the caller must keep it referenced while the
        /// importer may still call it, or the garbage collector can reclaim it.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "MovieImportSetProgressProc")]
        public static extern ComponentResult MovieImportSetProgressProc(
            IntPtr component,
            MovieProgressProcedure procedure,
            int context);

        [DllImport("QTMLClient.dll", EntryPoint = "SCSetSettingsFromAtomContainer")]
        public static extern ComponentResult SCSetSettingsFromAtomContainer(IntPtr component, IntPtr container);

        [DllImport("QTMLClient.dll", EntryPoint = "SCGetSettingsAsAtomContainer")]
        public static extern ComponentResult SCGetSettingsAsAtomContainer(IntPtr component, out IntPtr container);

        [DllImport("QTMLClient.dll", EntryPoint = "SCRequestImageSettings")]
        public static extern ComponentResult SCRequestImageSettings(IntPtr component);

        [DllImport("QTMLClient.dll", EntryPoint = "SCRequestSequenceSettings")]
        public static extern ComponentResult SCRequestSequenceSettings(IntPtr component);

        /// <summary>
        /// Maps a time in the track's time scale to the matching time in its media.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "TrackTimeToMediaTime")]
        public static extern int TrackTimeToMediaTime(int time, IntPtr track);

        [DllImport("QTMLClient.dll", EntryPoint = "TCGetTimeCodeAtTime")]
        public static extern ComponentResult TCGetTimeCodeAtTime(IntPtr handler, int time, out int frame, out TimeCodeDef definition, out TimeCodeRecord record, IntPtr source);

        [DllImport("QTMLClient.dll", EntryPoint = "TCFrameNumberToTimeCode")]
        public static extern ComponentResult TCFrameNumberToTimeCode(IntPtr handler, int frame, out TimeCodeDef definition, out TimeCodeRecord record);

        /// <summary>
        /// This is the inverse of TCFrameNumberToTimeCode: the definition and record go in by
        /// reference, and the frame number comes back through frame.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "TCTimeCodeToFrameNumber")]
        public static extern ComponentResult TCTimeCodeToFrameNumber(IntPtr handler, ref TimeCodeDef definition, ref TimeCodeRecord record, out int frame);
    }
}
