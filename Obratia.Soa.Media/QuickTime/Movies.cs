/*
 * Declares static P/Invoke entry points into QTMLClient.dll, the QuickTime library. They cover
 * movie setup and playback, tracks and media, sample editing and sample tables, metadata, movie
 * properties and movie controllers. Each member binds one native function, opaque QuickTime
 * objects travel as IntPtr, and most results come back as OSErr, OSStatus or ComponentResult codes
 * that callers check, as DataReference does against noErr. Several functions are overloaded so
 * that one native parameter can be marshalled as a typed ref or out value, a by-value argument, or
 * a raw pointer that may be IntPtr.Zero. Objects created here are freed through the matching
 * Dispose, Close or Release binding.
 */
using Obratia.Soa;
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime {
    // -----------------------------------------------------------------------------
    //	Movies
    //	Represents the basic utilities of the movie toolbox API.
    //	Note that for unmanaged 32 bit libraries, it needs to be compiled with 4 byte alignment.

    public class Movies {
        /// <summary>
        /// Initializes the Movie Toolbox, which the other movie calls here rely on, and is paired
        /// with ExitMovies at shutdown.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr EnterMovies ();

        [DllImport ("QTMLClient.dll")]
        public static extern void ExitMovies ();

        /// <summary>
        /// The data handler returned through handler is closed with CloseMovieStorage.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr OpenMovieStorage (IntPtr reference, OSType type, int flags, out IntPtr handler);

        /// <summary>
        /// This overload receives the new data handler through out, giving the caller a handler for
        /// AddMovieToStorage and later CloseMovieStorage.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr CreateMovieStorage (IntPtr reference, OSType type, OSType creator, short script, CreateMovieFileFlags flags, out IntPtr handler, out IntPtr movie);

        /// <summary>
        /// This binds the same native function, but the handler slot is a plain pointer, so
        /// IntPtr.Zero can be passed when no data handler is wanted.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr CreateMovieStorage (IntPtr reference, OSType type, OSType creator, short script, CreateMovieFileFlags flags, IntPtr handler, out IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr AddMovieToStorage (IntPtr movie, IntPtr handler);

        /// <summary>
        /// offset is passed by address because the native parameter is a pointer to a 64-bit
        /// position.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr PutMovieIntoStorage (IntPtr movie, IntPtr handler, ref long offset, int size);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr PutMovieIntoHandle (IntPtr movie, IntPtr handle);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr PutMovieForDataRefIntoHandle (IntPtr movie, IntPtr reference, OSType type, IntPtr handle);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr CloseMovieStorage (IntPtr handler);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr OpenADataHandler (IntPtr reference, OSType type, IntPtr anchorReference, OSType anchorType, IntPtr timebase, int flags, out IntPtr handler);

        /// <summary>
        /// This returns the movie itself rather than an error code, so a failure shows up as
        /// IntPtr.Zero.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr NewMovie (NewMovieFlags flags);

        /// <summary>
        /// reference and type can come from a DataReference's Handle and Type, and identifier
        /// receives a short resource id.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr NewMovieFromDataRef (out IntPtr movie, NewMovieFlags flags, out short identifier, IntPtr reference, OSType type);

        /// <summary>
        /// count must equal the number of elements in input, since the struct array is marshalled
        /// as a contiguous C array.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr NewMovieFromProperties (uint count, QTNewMoviePropertyElement[] input, uint outputCount, IntPtr output, out IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr GetGraphicsImporterForDataRef (IntPtr reference, OSType type, out IntPtr component);

        /// <summary>
        /// Frees a movie created by the New or Create calls here, while a controller is freed
        /// separately with DisposeMovieController.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void DisposeMovie (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern void DisposeMovieController (IntPtr controller);

        [DllImport ("QTMLClient.dll")]
        public static extern void SetMoviePlayHints (IntPtr movie, PlaybackHints flags, PlaybackHints mask);

        /// <summary>
        /// The [In, Out] ref lets the native side overwrite rect with the movie's current bounds.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void GetMovieBox (IntPtr movie, [In, Out] ref Rect rect);

        [DllImport ("QTMLClient.dll")]
        public static extern void SetMovieBox (IntPtr movie, ref Rect rect);

        /// <summary>
        /// port and device both come back through out and can later be handed back to
        /// SetMovieGWorld.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void GetMovieGWorld (IntPtr movie, out IntPtr port, out IntPtr device);

        [DllImport ("QTMLClient.dll")]
        public static extern int GetMovieTrackCount (IntPtr movie);

        /// <summary>
        /// rate is a 16.16 Fixed value: 0x00010000, which is 1.0, plays forward at normal speed,
        /// and 0 stops.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void SetMovieRate (IntPtr movie, Fixed rate);

        [DllImport ("QTMLClient.dll")]
        public static extern void SetMovieTime (IntPtr movie, ref TimeRecord time);

        [DllImport ("QTMLClient.dll")]
        public static extern void SetMovieTimeValue (IntPtr movie, int time);

        /// <summary>
        /// Returns the current time in the movie's time scale and also fills the TimeRecord passed
        /// in.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern int GetMovieTime (IntPtr movie, [In, Out] ref TimeRecord time);

        /// <summary>
        /// Use this overload with IntPtr.Zero when only the returned time value is needed.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern int GetMovieTime (IntPtr movie, IntPtr time);

        [DllImport ("QTMLClient.dll")]
        public static extern Fixed GetMovieRate (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern int GetMovieTimeScale (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr GetMovieTimeBase (IntPtr movie);

        /// <summary>
        /// The duration is in time-scale units, so 1800 with a scale of 600 from GetMovieTimeScale
        /// is 3 seconds.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern int GetMovieDuration (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern void StartMovie (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern void StopMovie (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern void GoToBeginningOfMovie (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern void GoToEndOfMovie (IntPtr movie);

        /// <summary>
        /// volume is a short in QuickTime's 8.8 fixed-point format, so 0x0100 is full volume.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void SetMovieVolume (IntPtr movie, short volume);

        [DllImport ("QTMLClient.dll")]
        public static extern short GetMovieVolume (IntPtr movie);

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr GetMediaHandler (IntPtr media);

        [DllImport ("QTMLClient.dll")]
        public static extern int GetMediaTimeScale (IntPtr media);

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr GetTrackMedia (IntPtr track);

        [DllImport ("QTMLClient.dll")]
        public static extern void SetMovieGWorld (IntPtr movie, IntPtr port, IntPtr device);

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr NewMovieTrack (IntPtr movie, Fixed width, Fixed height, Volume volume);

        /// <summary>
        /// index counts from 1 among the tracks that match type and flags, and IntPtr.Zero means no
        /// such track exists.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr GetMovieIndTrackType (IntPtr movie, int index, OSType type, MovieTrackFlags flags);

        [DllImport ("QTMLClient.dll")]
        public static extern void GetTrackDimensions (IntPtr track, out Fixed width, out Fixed height);

        /// <summary>
        /// Takes a byte to match a one-byte Boolean: 0 disables the track and 1 enables it.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void SetTrackEnabled (IntPtr track, byte enabled);

        [DllImport ("QTMLClient.dll")]
        public static extern void SetTrackLoadSettings (IntPtr track, int time, int duration, PreloadFlags flags, PlaybackHints hints);

        /// <summary>
        /// bands is in/out: the requested number of frequency bands goes in, and the count actually
        /// set comes back.
        /// </summary>
        [DllImport("QTMLClient.dll")]
        public static extern OSStatus SetMovieAudioFrequencyMeteringNumBands(IntPtr movie, QTAudioMeter mix, [In,Out]ref uint bands);

        /// <summary>
        /// The native call fills levels in place, and its band data depends on the count set with
        /// SetMovieAudioFrequencyMeteringNumBands.
        /// </summary>
        [DllImport("QTMLClient.dll")]
        public static extern OSStatus GetMovieAudioFrequencyLevels(IntPtr movie, QTAudioMeter mix, [In,Out]ref QTAudioFrequencyLevels levels);

        [DllImport("QTMLClient.dll")]
        public static extern OSStatus GetMovieAudioVolumeMeteringEnabled(IntPtr movie, QTAudioMeter mix, out byte enabled);

        [DllImport("QTMLClient.dll")]
        public static extern OSStatus SetMovieAudioVolumeMeteringEnabled(IntPtr movie, QTAudioMeter mix, byte enabled);

        /// <summary>
        /// Fills both average and peak levels for the chosen meter mix, after metering has been
        /// switched on with SetMovieAudioVolumeMeteringEnabled.
        /// </summary>
        [DllImport("QTMLClient.dll")]
        public static extern OSStatus GetMovieAudioVolumeLevels(IntPtr movie, QTAudioMeter mix, [In,Out]ref QTAudioVolumeLevels average, [In,Out]ref QTAudioVolumeLevels peak);

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr NewTrackMedia (IntPtr track, OSType media, int scale, IntPtr reference, OSType type);

        /// <summary>
        /// addedIndex is in/out so the native call can return the index it assigned to the new
        /// track reference.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr AddTrackReference (IntPtr track, IntPtr refTrack, OSType refType, [In, Out] ref int addedIndex);

        [DllImport ("QTMLClient.dll")]
        public static extern int GetMediaDuration (IntPtr media);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr SetMediaPreferredChunkSize (IntPtr media, int maxChunkSize);

        [DllImport ("QTMLClient.dll")]
        public static extern int GetMediaSampleDescriptionCount (IntPtr media);

        /// <summary>
        /// The caller supplies the handle that receives the description, and index counts from 1 up
        /// to GetMediaSampleDescriptionCount.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void GetMediaSampleDescription (IntPtr media, int index, IntPtr handle);

        [DllImport ("QTMLClient.dll")]
        public static extern void SampleNumToMediaTime (IntPtr media, int logicalSampleNum, out int sampleTime, out int sampleDuration);

        /// <summary>
        /// index receives the slot of the new data reference, in the same numbering that
        /// GetMediaDataRef uses.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr AddMediaDataRef (IntPtr media, out short index, IntPtr handle, OSType type);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr GetMediaDataRefCount (IntPtr media, out short count);

        /// <summary>
        /// index starts at 1, and DataReference.GetMediaDataReferences walks it from 1 to the
        /// GetMediaDataRefCount result.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr GetMediaDataRef (IntPtr media, short index, out IntPtr reference, out OSType type, out DataRefAttributes attributes);

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr GetMediaDataHandler (IntPtr media, int index);

        /// <summary>
        /// Sample additions such as AddMediaSample2 or AddSampleTableToMedia go between
        /// BeginMediaEdits and EndMediaEdits on the same media.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr BeginMediaEdits (IntPtr media);

        /// <summary>
        /// duration and display are in the media's time scale, and decode returns the decode time
        /// at which the samples were placed.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr AddMediaSample2 (IntPtr media, IntPtr data, int size, long duration, long display, IntPtr description, int samples, MediaSampleFlags flags, out long decode);

        /// <summary>
        /// data and description are caller-supplied buffers, with length giving the room at data.
        /// The remaining results all come back through out parameters.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr GetMediaSample2 (IntPtr media, IntPtr data, int length, out int size, long time, out long decode, out long duration, out long display, IntPtr description, out int index, int maximum, out int samples, out MediaSampleFlags flags);

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr EndMediaEdits (IntPtr media);

        /// <summary>
        /// trackStart is in the movie's time scale, while mediaStart and mediaDuration use
        /// GetMediaTimeScale units. A rate of 1.0 as Fixed inserts at normal speed.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr InsertMediaIntoTrack (IntPtr track, int trackStart, int mediaStart, int mediaDuration, Fixed rate);

        /// <summary>
        /// decode returns the media decode time at which the added samples begin.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr AddSampleTableToMedia (IntPtr media, IntPtr table, long start, long count, out long decode);

        /// <summary>
        /// The table returned through out is newly created and must be released with
        /// QTSampleTableRelease.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr CopyMediaMutableSampleTable (IntPtr media, long start, out long actual, long sample, long duration, out IntPtr table);

        // QTNewDataReference.h

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr QTNewDataReferenceFromFullPathCFString (IntPtr path, QTPathStyle style, int flags, out IntPtr reference, out OSType type);

        // SampleTable.h

        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTSampleTableCreateMutable (IntPtr allocator, int scale, IntPtr hints, out IntPtr table);

        /// <summary>
        /// identifier receives the id that later QTSampleTableAddSampleReferences calls pass for
        /// samples using this description.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTSampleTableAddSampleDescription (IntPtr table, IntPtr description, int index, out int identifier);

        /// <summary>
        /// Appends samples references that share offset, size, timing, flags and description id,
        /// and number returns the sample number of the first one added.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTSampleTableAddSampleReferences (IntPtr table, long offset, int size, long duration, long display, long samples, MediaSampleFlags flags, int identifier, out long number);

        [DllImport ("QTMLClient.dll")]
        public static extern int QTSampleTableGetTimeScale (IntPtr table);

        /// <summary>
        /// Changing the scale changes the units in which the table's durations and display offsets
        /// are read.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTSampleTableSetTimeScale (IntPtr table, int scale);

        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTSampleTableGetNextAttributeChange (IntPtr table, long start, QTSampleTableAttribute attributes, out long sample);

        /// <summary>
        /// This is the table's sample count, and the per-sample getters below take a sample number
        /// within it.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern long QTSampleTableGetNumberOfSamples (IntPtr table);

        [DllImport ("QTMLClient.dll")]
        public static extern long QTSampleTableGetDataOffset (IntPtr table, long sample);

        [DllImport ("QTMLClient.dll")]
        public static extern int QTSampleTableGetDataSizePerSample (IntPtr table, long sample);

        [DllImport ("QTMLClient.dll")]
        public static extern long QTSampleTableGetDecodeDuration (IntPtr table, long sample);

        [DllImport ("QTMLClient.dll")]
        public static extern long QTSampleTableGetDisplayOffset (IntPtr table, long sample);

        [DllImport ("QTMLClient.dll")]
        public static extern int QTSampleTableGetSampleDescriptionID (IntPtr table, long sample);

        [DllImport ("QTMLClient.dll")]
        public static extern MediaSampleFlags QTSampleTableGetSampleFlags (IntPtr table, long sample);

        /// <summary>
        /// handle is passed by ref so the native call can hand back a handle holding a copy of the
        /// description.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTSampleTableCopySampleDescription (IntPtr table, int identifier, out int index, ref IntPtr handle);

        /// <summary>
        /// Releases a table obtained from QTSampleTableCreateMutable or
        /// CopyMediaMutableSampleTable.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern void QTSampleTableRelease (IntPtr table);

        /// <summary>
        /// reference describes sample data by position and size rather than copying bytes, and time
        /// returns where the samples were placed.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr AddMediaSampleReferences64 (IntPtr media, IntPtr description, int samples, ref SampleReference64Record reference, out int time);

        // QTMetaData.h

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr QTCopyMovieMetaData (IntPtr movie, out IntPtr metadata);

        /// <summary>
        /// key and value are raw buffers with explicit byte sizes, and item returns the id used by
        /// the item property calls.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTMetaDataAddItem (IntPtr metadata, QTMetaDataStorageFormat storage, QTMetaDataKeyFormat index, IntPtr key, int keySize, IntPtr value, int valueSize, QTMetaDataType type, out UInt64 item);

        /// <summary>
        /// Steps from current to the next item matching key, with item returning that next id.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTMetaDataGetNextItem (IntPtr metadata, QTMetaDataStorageFormat storage, UInt64 current, QTMetaDataKeyFormat index, IntPtr key, int keySize, out UInt64 item);

        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTMetaDataSetItemProperty (IntPtr metadata, UInt64 item, QTPropertyClass kind, QTPropertyIdentifier identifier, int size, IntPtr value);

        /// <summary>
        /// Reports a property's type and byte size so the caller can allocate the buffer for
        /// QTMetaDataGetItemProperty.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTMetaDataGetItemPropertyInfo (IntPtr metadata, UInt64 item, QTPropertyClass kind, QTPropertyIdentifier identifier, out QTPropertyValueType type, out int size, out ComponentPropertyFlags flags);

        /// <summary>
        /// size is the buffer length at value, and used returns how many bytes were written.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTMetaDataGetItemProperty (IntPtr metadata, UInt64 item, QTPropertyClass kind, QTPropertyIdentifier identifier, int size, IntPtr value, out int used);

        /// <summary>
        /// Releases the metadata reference obtained from QTCopyMovieMetaData.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSStatus QTMetaDataRelease (IntPtr metadata);

        // Movies.h:3211

        [DllImport ("QTMLClient.dll")]
        public static extern OSErr GenerateMovieApertureModeDimensions (IntPtr movie);

        // Movies.h:3574
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr QTSetMovieProperty (
            /*Movie*/ IntPtr movie,
            QTPropertyClass property,
            QTPropertyIdentifier identifier,
            /*UInt32*/ int size,
            /*void*/IntPtr value);


        /// <summary>
        /// Overload for a property whose value is a single OSType. The value is passed by address,
        /// so size must be the OSType's byte size.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern OSErr QTSetMovieProperty (
            /*Movie*/ IntPtr movie,
            QTPropertyClass property,
            QTPropertyIdentifier identifier,
            /*UInt32*/ int size,
            /*void*/ref OSType value);

        // Movies.h:3824
        // -----------------------------------------------------------------------------
        //	NewMovieController
        //	Attaches a movie controller to movie with movierect and flags.

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr NewMovieController (IntPtr movie, ref Rect movieRect, NewMovieControllerFlags flags);

        // MovieController.h:384
        // -----------------------------------------------------------------------------
        //	MCGetControllerBoundsRect
        //	Get the Movie Controllers boundry area

        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCGetControllerBoundsRect (IntPtr controller, [In, Out] ref Rect bounds);

        // MovieController.h:384
        // -----------------------------------------------------------------------------
        //	MCSetControllerBoundsRect
        //	Set the Movie Controllers boundry area

        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCSetControllerBoundsRect (IntPtr controller, ref Rect bounds);

        // MovieController.h:856
        // -----------------------------------------------------------------------------
        //	MCGetControllerPort
        //	Returns the port being used by the movie controller.

        [DllImport ("QTMLClient.dll")]
        public static extern IntPtr MCGetControllerPort (IntPtr controller);

        // MovieController.h:1402

        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCIsPlayerEvent (
            IntPtr controller,
            ref EventRecord record);

        // MovieController.h:341

        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCEnableEditing (IntPtr controller, bool enabled);

        // MovieController.h:1002

        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCDoAction (IntPtr controller, MovieControllerAction action, ref MovieControllerFlags flags);

        /// <summary>
        /// In this by-value overload, the flags value itself fills the parameter slot, for actions
        /// that take their argument directly rather than through a pointer.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCDoAction (IntPtr controller, MovieControllerAction action, MovieControllerFlags flags);

        /// <summary>
        /// Overload for actions whose parameter points to a rectangle, such as controller bounds.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCDoAction (IntPtr controller, MovieControllerAction action, ref Rect bounds);

        /// <summary>
        /// Raw pointer overload for any other action parameter, including IntPtr.Zero.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCDoAction (IntPtr controller, MovieControllerAction action, IntPtr value);
        // MovieController.h:
        // -----------------------------------------------------------------------------
        //	MCSetActionFilter

        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCSetActionFilter (IntPtr controller, MovieControllerActionFilterCallback callback);

        /// <summary>
        /// callback is a delegate marshalled to a native function pointer, so the caller must keep
        /// it referenced for as long as the controller can call it, or the garbage collector may
        /// free it. The reference value is passed back to the callback on each call.
        /// </summary>
        [DllImport ("QTMLClient.dll")]
        public static extern ComponentResult MCSetActionFilterWithRefCon (IntPtr controller, MovieControllerActionFilterWithRefConCallback callback, int reference);
    }
}
