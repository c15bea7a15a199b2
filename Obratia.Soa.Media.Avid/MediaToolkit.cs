/*
 * Wraps a native media-writing library's exported C functions in a disposable class that creates
 * one output file or clip, writes samples to its tracks and then closes it. The constructor loads
 * the library's plugins. The caller then fills in Attributes and SharedPath and calls CreateFile
 * or CreateInterplayClip. Each of these serializes the attributes to XML and passes them, with the
 * paths, to a native create call that fills in the Session struct. After that the caller uses
 * CreateTrack, WriteTrackSample and CloseTrack for each track, then CloseFile. Every instance
 * method checks the Session's instance pointer as its guard, and every non-success Result is
 * raised as an ApplicationException whose text comes from GetErrorString.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obratia.Soa.Media;

namespace Obratia.Soa.Media.Avid
{
    public class MediaToolkit : IDisposable
    {
        
        #region Exported Functions
        
        /// <summary>
        /// Called once per construction; the constructor accepts either SUCCESS or
        /// PLUGINS_ALREADY_LOADED from it, so building a second toolkit object does not fail on the
        /// plugin load.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint="LoadAmtPlugins")]
        public static extern Result LoadAmtPlugins();

        [DllImport("AMT.dll", EntryPoint = "UnloadAmtPlugins")]
        [Obsolete]
        public static extern Result UnloadAmtPlugins();
        
        /// <summary>
        /// Native text for a result code. GetErrorString only reaches it for a value that has no
        /// case of its own in that switch.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint = "GetAmtErrorString")]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern String GetAmtErrorString([In] Result result);

        /// <summary>
        /// Every import that takes a Session receives it by ref, so native code reads and writes
        /// both pointers in the caller's struct. String parameters are marshaled as null-terminated
        /// ANSI strings (LPStr).
        /// </summary>
        [DllImport("AMT.dll", EntryPoint="OpenAmtFile")]
        public static extern Result OpenAmtFile(
            [In] ref Session session,
            [In, MarshalAs(UnmanagedType.LPStr)] String location,
            [In, MarshalAs(UnmanagedType.LPStr)] String decoded);
        
        [DllImport("AMT.dll", EntryPoint="CreateAmtFile")]
        public static extern Result CreateAmtFile(
            [In] ref Session session,
            [In, MarshalAs(UnmanagedType.LPStr)] String location,
            [In, MarshalAs(UnmanagedType.LPStr)] String encoded,
            [In, MarshalAs(UnmanagedType.LPStr)] String decoded,
            [In] IntPtr master,
            [In] IntPtr source);

        /// <summary>
        /// The last parameter is a string, not an integer; CreateInterplayClip passes "300" for it
        /// and SharedPath as sharedStorageFolder.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint="CreateAmtInterplayClip")]
        public static extern Result CreateAmtInterplayClip(
            [In] ref Session session,
            [In, MarshalAs(UnmanagedType.LPStr)] String location,
            [In, MarshalAs(UnmanagedType.LPStr)] String encoded,
            [In, MarshalAs(UnmanagedType.LPStr)] String decoded,
            [In] IntPtr master,
            [In] IntPtr source,
            [In, MarshalAs(UnmanagedType.LPStr)] String endPoint,
            [In, MarshalAs(UnmanagedType.LPStr)] String uri,
            [In, MarshalAs(UnmanagedType.LPStr)] String userName,
            [In, MarshalAs(UnmanagedType.LPStr)] String password,
            [In, MarshalAs(UnmanagedType.LPStr)] String sharedStorageFolder,
            [In, MarshalAs(UnmanagedType.LPStr)] String updateAafAfterXFramesWritten);


        /// <summary>
        /// CreateFile calls this with the target path as index, the same serialized attributes as
        /// both encoded and decoded, IntPtr.Zero for master and source, and SharedPath as media.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint = "CreateAmtFileOnSharedStorage")]
        public static extern Result CreateAmtFileOnSharedStorage(
            [In] ref Session session,
            [In, MarshalAs(UnmanagedType.LPStr)] String index,
            [In, MarshalAs(UnmanagedType.LPStr)] String encoded,
            [In, MarshalAs(UnmanagedType.LPStr)] String decoded,
            [In] IntPtr master,
            [In] IntPtr source,
            [In, MarshalAs(UnmanagedType.LPStr)] String media);
        
        /// <summary>
        /// The audio flag and the track index are separate arguments here, but the CreateTrack
        /// wrapper derives the flag from the index.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint="CreateAmtTrack")]
        public static extern Result CreateAmtTrack([In] ref Session session, [In] Boolean audio, [In] Int32 index);
        
        /// <summary>
        /// The native side receives a raw pointer and a byte count, so the memory behind buffer has
        /// to stay fixed for the whole call; WriteTrackSample pins its array for that reason.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint="WriteAmtTrackSample")]
        public static extern Result WriteAmtTrackSample([In] ref Session session, [In] Int32 index, [In] IntPtr buffer, [In] Int32 length);
        
        [DllImport("AMT.dll", EntryPoint="CloseAmtTrack")]
        public static extern Result CloseAmtTrack([In] ref Session session, [In] Int32 index);
        
        [DllImport("AMT.dll", EntryPoint="CloseAmtFile")]
        public static extern Result CloseAmtFile([In] ref Session session);
        
        /// <summary>
        /// Both pointers go in and come back by ref, so the native side can replace them; the
        /// create wrappers in this class pass IntPtr.Zero for master and source and do not call
        /// this.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint="CreateMobIDs")]
        public static extern Result CreateMobIDs([In, Out] ref IntPtr master, [In, Out] ref IntPtr source);
        
        [DllImport("AMT.dll", EntryPoint="GetMobIDs")]
        public static extern Result GetMobIDs([In, Out] ref IntPtr master, [In, Out] ref IntPtr source);

        /// <summary>
        /// ptr is filled by the native side with the address of an ANSI string, which the instance
        /// method of the same name copies with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("AMT.dll", EntryPoint = "GetAmtFileSpecification")]
        public static extern Result GetAmtFileSpecification([In] ref Session session, [In] EssenceType essenceType, [In] int index, [In] ref IntPtr ptr);

        #endregion
        
        #region Constructors & Disposal

        /// <summary>
        /// The session starts as a default struct with both pointers zero, which every instance
        /// method reads as "no session yet". The attributes object is created here, so callers can
        /// edit it through Attributes before creating a file.
        /// </summary>
        public MediaToolkit()
        {
            this.session = new Session();
            this.attributes = new MediaAttributes();
            
            Result result = LoadAmtPlugins();
            // Any code other than these two stops construction with the mapped message. No session
            // exists yet, so nothing native needs closing when this throws.
            if(Result.SUCCESS != result && Result.PLUGINS_ALREADY_LOADED != result)
            {
                throw new System.ApplicationException(GetErrorString(result));
            }
        }
        
        /// <summary>
        /// The finalizer only forwards to Dispose. Dispose closes a session that CloseFile never
        /// closed (a write failed), so the native session and its file are released.
        /// </summary>
        ~MediaToolkit()
        {
            Dispose();
        }

        /// <summary>
        /// Callable more than once. The closed flag and the zero-instance test keep CloseAmtFile
        /// from being called a second time, whether Dispose, CloseFile or the finalizer got there
        /// first.
        /// </summary>
        public void Dispose()
        {
            if(IntPtr.Zero != this.session.instance && !this.closed)
            {
                // The flag is set before the native call, so even a failing close is not tried
                // again.
                this.closed = true;
                // The returned code is not checked, so Dispose never throws for a native close
                // failure.
                CloseAmtFile(ref this.session);
            }
            // Runs whether or not a close happened, so once Dispose has been called explicitly the
            // finalizer no longer runs for this object.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the live object, not a copy. Changes only reach the native side if they are made
        /// before CreateFile or CreateInterplayClip, because both serialize it at that moment.
        /// </summary>
        public MediaAttributes Attributes
        {
            get { return this.attributes; }
        }
        
        /// <summary>
        /// Read by CreateFile and CreateInterplayClip as the shared storage folder, so it has to be
        /// set before either is called. It is null until it is assigned.
        /// </summary>
        public string SharedPath
        {
            get { return this.path; }
            set { this.path = value; }
        }

        #endregion Constructors & Disposal
        
        #region Static functions
        
        /// <summary>
        /// Maps each declared Result member to fixed English text. Each member from SUCCESS (0)
        /// through PLUGINS_ALREADY_LOADED (66) has its own case, so only a code outside that range,
        /// for example 67 cast to Result, falls through to the native lookup.
        /// </summary>
        public static String GetErrorString(Result result)
        {
            switch(result)
            {
                case Result.SUCCESS: return "The Avid Media Toolkit succeeded.";
                case Result.CODEC_FAILURE: return "The Avid Media Toolkit encountered a codec failure.";
                case Result.COULD_NOT_CLOSE_TRACK: return "The Avid Media Toolkit could not close a track.";
                case Result.COULD_NOT_CREATE_ARCHIVE: return "The Avid Media Toolkit could not create an archive.";
                case Result.COULD_NOT_CREATE_TRACK: return "The Avid Media Toolkit could not create a track.";
                case Result.COULD_NOT_EXPAND_ARCHIVE: return "The Avid Media Toolkit could not expand an archive.";
                case Result.COULD_NOT_INITIALIZE_CODEC_MANAGER: return "The Avid Media Toolkit could not initialize the codec manager.";
                case Result.COULD_NOT_INITIALIZE_MEDIA_READER: return "The Avid Media Toolkit could not initialize a media reader.";
                case Result.COULD_NOT_INITIALIZE_MEDIA_WRITER: return "The Avid Media Toolkit could not initialize a media writer.";
                case Result.COULD_NOT_LOCATE_TRACK: return "The Avid Media Toolkit could not locate a track.";
                case Result.COULD_NOT_OPEN_TRACK: return "The Avid Media Toolkit could not open a track.";
                case Result.COULD_NOT_READ_MEDIA_PARAMETERS: return "The Avid Media Toolkit could not read media parameters.";
                case Result.COULD_NOT_READ_SAMPLE: return "The Avid Media Toolkit could not read a sample.";
                case Result.COULD_NOT_WRITE_MEDIA_PARAMETERS: return "The Avid Media Toolkit could not write media parameters.";
                case Result.COULD_NOT_WRITE_SAMPLE: return "The Avid Media Toolkit could not write a sample.";
                case Result.FILE_NOT_OPEN: return "The Avid Media Toolkit encountered a file that was not open.";
                case Result.INVALID_MEDIA_PROPERTY_SET: return "The Avid Media Toolkit encountered an invalid media property set.";
                case Result.INVALID_EXTERNAL_MEDIA_PROPERTY_SET: return "The Avid Media Toolkit encountered an invalid external media property set.";
                case Result.INSTANCE_DOES_NOT_EXIST: return "The Avid Media Toolkit enountered an instance that does not exist.";
                case Result.COULD_NOT_RETRIEVE_COMP_TYPES: return "The Avid Media Toolkit could not retrieve comp types.";
                case Result.COULD_NOT_RETRIEVE_COMP_ATTRIBUTES: return "The Avid Media Toolkit could not retrieve comp attributes.";
                case Result.SIGNAL_STANDARD_NOT_SUPPORTED_BY_AMT_WRITER: return "The Avid Media Toolkit encountered a signal standard that is not supported by the AMT writer.";
                case Result.VIDEO_FORMAT_NOT_SUPPORTED_BY_AMT_WRITER: return "The Avid Media Toolkit encountered a video format that is not supported by the AMT writer.";
                case Result.COMPRESSION_FORMAT_NOT_SUPPORTED: return "The Avid Media Toolkit encountered a compression format that is not supported.";
                case Result.COULD_NOT_CREATE_CM_BUF_DESC: return "The Avid Media Toolkit could not create a CM buffer description.";
                case Result.COULD_NOT_CREATE_CM_CDF: return "The Avid Media Toolkit could not create a CM CDF.";
                case Result.COULD_NOT_CREATE_CM_UDF: return "The Avid Media Toolkit could not create a CM UDF.";
                case Result.COULD_NOT_CREATE_CM_CHANNEL: return "The Avid Media Toolkit could not create a CM channel.";
                case Result.COULD_NOT_CREATE_CM_DFE: return "The Avid Media Toolkit could not create a CM DFE.";
                case Result.CM_INVALID_SIGNAL_STANDARD: return "The Avid Media Toolkit CM encountered an invalid signal standard.";
                case Result.CM_INVALID_COLOR_SPACE: return "The Avid Media Toolkit CM encountered an invalid color space.";
                case Result.CM_INVALID_COLOR_COMPONENT_ORDER: return "The Avid Media Toolkit CM encountered an invalid color component order.";
                case Result.CM_INVALID_CHROMA_SUB_SAMPLING: return "The Avid Media Toolkit CM encountered an invalid chroma sub sampling.";
                case Result.CM_INVALID_RESOLUTION: return "The Avid Media Toolkit CM encountered an invalid resolution.";
                case Result.CM_INVALID_COMPONENT_TYPE: return "The Avid Media Toolkit CM encountered an invalid component type.";
                case Result.CM_INVALID_COMPONENT_RANGE_TYPE: return "The Avid Media Toolkit CM encountered an invalid component range type.";
                case Result.CM_INVALID_BUFFER_FIELD_ORDER: return "The Avid Media Toolkit CM encountered an invalid buffer field order.";
                case Result.CM_INVALID_BUFFER_LINE_ORIENTATION: return "The Avid Media Toolkit CM encountered an invalid buffer line orientation.";
                case Result.CM_INVALID_RASTER_GEOMETRY: return "The Avid Media Toolkit CM encountered an invalid raster geometry.";
                case Result.CM_INVALID_IS_ALPHA_PRESENT: return "The Avid Media Toolkit CM encountered an invalid alpha presence.";
                case Result.CM_INVALID_IS_ALPHA_0_TRANSPARENT: return "The Avid Media Toolkit CM encountered an invalid alpha zero transparency.";
                case Result.CM_COULD_NOT_SET_CDF: return "The Avid Media Toolkit CM could not set CDF.";
                case Result.CM_COULD_RETRIEVE_UDF_COUNT: return "The Avid Media Toolkit CM could retrieve UDF count.";
                case Result.CM_AVX_EXCEPTION_RAISED: return "The Avid Media Toolkit CM encountered an AVX exception.";
                case Result.CM_UNKNOWN_EXCEPTION_RAISED: return "The Avid Media Toolkit CM encountered an unknown exception.";
                case Result.NULL_SESSION_INSTANCE: return "The Avid Media Toolkit encountered a NULL session instance.";
                case Result.INSTANCE_NOT_INITIALIZED: return "The Avid Media Toolkit encountered an uninitialized instance.";
                case Result.UNSUPPORTED_TRANSCODING_REQUEST: return "The Avid Media Toolkit encountered an unsupported transcoding request.";
                case Result.COULD_NOT_LOAD_PLUGINS: return "The Avid Media Toolkit could not load its plugins.";
                case Result.COULD_NOT_UNLOAD_PLUGINS: return "The Avid Media Toolkit could not unload its plugins.";
                case Result.AAF_DOES_NOT_EXIST: return "The Avid Media Toolkit can not find AAF file.";
                case Result.COULD_NOT_READ_AAF: return "The Avid Media Toolkit could not read AAF file.";
                case Result.UNSUPPORTED_SS_BR_COMBINATION: return "The Avid Media Toolkit encountered an unsupported SS BR combination.";
                case Result.UNSUPPORTED_COMP_SS_COMBINATION: return "The Avid Media Toolkit encountered an unsupported Comp SS combination.";
                case Result.NO_MXF_FILES_FOUND: return "The Avid Media Toolkit could not findany MXF files.";
                case Result.COULD_NOT_COPY_MXF_MEDIA: return "The Avid Media Toolkit could not copy MXF media.";
                case Result.INSUFFICIENT_INTERPLAY_INFORMATION: return "The Avid Media Toolkit does not have enough Interplay information.";
                case Result.COULD_NOT_LOCATE_VIDEO: return "The Avid Media Toolkit could not locate the video.";
                case Result.COULD_NOT_LOCATE_AUDIO: return "The Avid Media Toolkit could not locate the audio.";
                case Result.COULD_NOT_CHECK_IN_AAF: return "The Avid Media Toolkit could not check in the AAF file.";
                case Result.COULD_NOT_EXPORT_AAF: return "The Avid Media Toolkit could not export the AAF file.";
                case Result.VC3_CM_REQUEST: return "The Avid Media Toolkit encountered a VC3 CM request.";
                case Result.COULD_NOT_CREATE_MOB_IDS: return "The Avid Media Toolkit could not create MOB IDS.";
                case Result.COULD_NOT_RETRIEVE_MOB_IDS: return "The Avid Media Toolkit could not retrieve MOB IDS.";
                case Result.MISSING_SHARED_STORAGE_LOCATION: return "The Avid Media Toolkit could not find the shared storage location.";
                case Result.MISSING_INTERPLAY_INFORMATION: return "The Avid Media Toolkit could notfind the interplay information.";
                // The constructor treats this code as success, so this text only shows up when a
                // caller maps the code directly.
                case Result.PLUGINS_ALREADY_LOADED: return "The Avid Media Toolkit failed to reload the plugins.";
                default: return GetAmtErrorString(result);
            }
        }
        
        #endregion Static functions
        
        #region Instance functions
        
        /// <summary>
        /// Starts a session on shared storage at path. It must be called at most once per object,
        /// before any track call.
        /// </summary>
        public void CreateFile(String path)
        {
            // A nonzero instance means a create call has already filled the session, and a second
            // create would overwrite the handle the native side is holding.
            if(this.session.instance != IntPtr.Zero)
            {
                throw new InvalidOperationException("A session has already been created.");
            }
            
            // Serializing first means an exception from XmlSerializer leaves any existing file or
            // directory at path untouched.
            String serializedAttributes = this.attributes.Serialize();
            
            // AMT doesn't behave well if you pass it a path to a file that already exists
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            if (System.IO.Directory.Exists(path))
            {
                // Deleted recursively, so a directory at the target path is removed with
                // everything inside it.
                System.IO.Directory.Delete(path, true);
            }

            // On failure the exception is thrown after the native call. Whatever the native side
            // wrote into the session stays there, and Dispose uses that to decide whether to
            // close.
            Result result = CreateAmtFileOnSharedStorage( ref this.session, path,
                                      serializedAttributes,
                                      serializedAttributes,
                                      IntPtr.Zero,
                                      IntPtr.Zero,
                                      this.path);
            if(Result.SUCCESS != result)
            {
                throw new ApplicationException(GetErrorString(result));
            }
        }
        
        /// <summary>
        /// Works like CreateFile but goes through the clip import, adding the web service and
        /// Interplay addresses and credentials. SharedPath is passed as the shared storage folder.
        /// </summary>
        public void CreateInterplayClip(String path, String webServiceUri, String interplayUri, String username, String password)
        {
            if(this.session.instance != IntPtr.Zero)
            {
                throw new InvalidOperationException("A session has already been created.");
            }
            
            String serializedAttributes = this.attributes.Serialize();

            // AMT doesn't behave well if you pass it a path to a file that already exists
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
            
            // The credentials are passed as plain ANSI strings. The string "300" is passed as
            // updateAafAfterXFramesWritten.
            Result result = CreateAmtInterplayClip(ref this.session, path, 
                                                          serializedAttributes, 
                                                          serializedAttributes, 
                                                          IntPtr.Zero, 
                                                          IntPtr.Zero,
                                                          webServiceUri,
                                                          interplayUri,
                                                          username,
                                                          password,
                                                          this.path,
                                                          "300");
            if(Result.SUCCESS != result)
            {
                throw new ApplicationException(GetErrorString(result));
            }
        }
 
        /// <summary>
        /// The index both names the track and decides its kind: the audio flag is true for any
        /// index above zero.
        /// </summary>
        public void CreateTrack(Int32 index)
        {
            if(IntPtr.Zero == this.session.instance)
            {
                throw new InvalidOperationException("Call CreateFile() to begin a session.");
            }
            
            // For example, CreateTrack(0) passes audio=false with index 0, and CreateTrack(2)
            // passes audio=true with index 2. A negative index also passes audio=false.
            Result result = CreateAmtTrack(ref this.session, index > 0, index);
            if(Result.SUCCESS != result)
            {
                throw new ApplicationException(GetErrorString(result));
            }
        }
        
        /// <summary>
        /// length is passed through as given, so the caller has to keep it within buffer.Length;
        /// the native side reads that many bytes from the pinned address.
        /// </summary>
        public void WriteTrackSample(Int32 index, byte[] buffer, Int32 length)
        {
            if(IntPtr.Zero == this.session.instance)
            {
                throw new InvalidOperationException("Call CreateFile() to begin a session.");
            }

            // Pinning stops the garbage collector from moving the array while native code reads
            // through pointer.
            GCHandle data = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr pointer = data.AddrOfPinnedObject();
            try
            {
                Result result = WriteAmtTrackSample(ref this.session, index, pointer, length);
                if(Result.SUCCESS != result)
                {
                    throw new ApplicationException(GetErrorString(result));
                }
            }
            finally
            {
                // Runs even when the native write fails and the exception above is thrown, so a
                // failed write never leaves the array pinned.
                data.Free();
            }
        }
        
        /// <summary>
        /// Asks the open session for a specification string of the given essence kind and index.
        /// </summary>
        public String GetAmtFileSpecification(EssenceType essenceType, int index)
        {
            if (IntPtr.Zero == this.session.instance)
            {
                throw new InvalidOperationException("Call CreateFile() to begin a session.");
            }

            IntPtr ptr = IntPtr.Zero;
            Result result = GetAmtFileSpecification(ref this.session, essenceType, index, ref ptr);
            // The string is copied before the result is checked. If the native side leaves ptr at
            // IntPtr.Zero, PtrToStringAnsi returns null, and that null is what the method returns
            // on success.
            String specification = Marshal.PtrToStringAnsi(ptr);
            if (Result.SUCCESS != result)
            {
                throw new ApplicationException(GetErrorString(result));
            }
            return specification;
        }

        /// <summary>
        /// Closes one track by the same index used in CreateTrack and WriteTrackSample. The index
        /// is passed through unchanged.
        /// </summary>
        public void CloseTrack(Int32 index)
        {
            if(IntPtr.Zero == this.session.instance)
            {
                throw new InvalidOperationException("Call CreateFile() to begin a session.");
            }
            
            Result result = CloseAmtTrack(ref this.session, index);
            if(Result.SUCCESS != result)
            {
                throw new ApplicationException(GetErrorString(result));
            }
        }
        
        /// <summary>
        /// Ends the session normally, after the tracks have been closed through CloseTrack.
        /// </summary>
        public void CloseFile()
        {
            if(IntPtr.Zero == this.session.instance)
            {
                throw new InvalidOperationException("Call CreateFile() to begin a session.");
            }
            
            // Set before the native call, so if the close fails and throws, Dispose and the
            // finalizer will not try to close the same session again.
            this.closed = true;
            Result result = CloseAmtFile(ref this.session);
            if(Result.SUCCESS != result)
            {
                throw new ApplicationException(GetErrorString(result));
            }
        }
        
        #endregion Instance functions

        #region Public structs and enums
        /// <summary>
        /// Passed to the native specification call by value as its underlying int, so the member
        /// order (Video 0, Audio 1, Other 2) has to match what the native side expects.
        /// </summary>
        public enum EssenceType
        {
            Video,
            Audio,
            Other
        };

        /// <summary>
        /// With no XmlEnum names, members serialize under their own names. The default field value
        /// is Compressed, because it is member 0.
        /// </summary>
        public enum MediaFormatType
        {
            Compressed,
            Uncompressed
        };
        
        /// <summary>
        /// Gives the text written for a Boolean setting. Format.DropFrameValue writes kAVXTrue or
        /// kAVXFalse through it instead of the XML true or false.
        /// </summary>
        public enum BoolEntryType
        {
            [XmlEnum(Name = "kAVXTrue")] True,
            [XmlEnum(Name = "kAVXFalse")] False
        }
            
        /// <summary>
        /// Each member is written under its XmlEnum name, so p720 serializes as "SS_296M_P". A
        /// Format that is never assigned writes SS_525_60_I, because i525 is member 0.
        /// </summary>
        public enum SignalStandardType
        {
            [XmlEnum(Name="SS_525_60_I")] i525,
            [XmlEnum(Name="SS_525_60_P")] p525,
            [XmlEnum(Name="SS_625_50_I")] i625,
            [XmlEnum(Name="SS_625_50_P")] p625,
            [XmlEnum(Name="SS_296M_P")] p720,
            [XmlEnum(Name="SS_274M_I")] i1080,
            [XmlEnum(Name="SS_274M_P")] p1080
        }

        /// <summary>
        /// Unknown has no XmlEnum name, so it serializes as "Unknown". As member 0 it is also the
        /// default of Format.CompressionType.
        /// </summary>
        public enum VideoCompressionType
        {
            Unknown,
            [XmlEnum(Name="Avid::DV")] DV25,
            [XmlEnum(Name="Avid::DVCPRO::25")] DVCPRO25,
            [XmlEnum(Name="Avid::DVCPRO::50")] DVCPRO50,
            [XmlEnum(Name="Avid::DVCPRO::100")] DVCPRO100,
            [XmlEnum(Name="Avid::MPEG2::30")] IMX30,
            [XmlEnum(Name="Avid::MPEG2::40")] IMX40,
            [XmlEnum(Name="Avid::MPEG2::50")] IMX50,
            [XmlEnum(Name="Avid::HD1080p::DNxHD::145")] AvidHD1080pDNxHD145,
            [XmlEnum(Name="Avid::HD1080i::DNxHD::145")] AvidHD1080iDNxHD145,
            [XmlEnum(Name="Avid::HD720p::DNxHD::145")] AvidHD720pDNxHD145,
            [XmlEnum(Name="Avid::HD::DNxHD")] AvidHDDNxHD,
            [XmlEnum(Name="Avid::HD::VC3")] AvidHDVC3

        }

        /// <summary>
        /// Native functions return these as plain ints. Each value must equal the native code,
        /// because marshaling keeps the number and only the name comes from this enum.
        /// </summary>
        public enum Result
        {
            SUCCESS                                 =  0,
            CODEC_FAILURE                           =  1,
            COULD_NOT_CLOSE_TRACK                   =  2,
            COULD_NOT_CREATE_ARCHIVE                =  3,
            COULD_NOT_CREATE_TRACK                  =  4,
            COULD_NOT_EXPAND_ARCHIVE                =  5,
            COULD_NOT_INITIALIZE_CODEC_MANAGER      =  6,
            COULD_NOT_INITIALIZE_MEDIA_READER       =  7,
            COULD_NOT_INITIALIZE_MEDIA_WRITER       =  8,
            COULD_NOT_LOCATE_TRACK                  =  9,
            COULD_NOT_OPEN_TRACK                    = 10,
            COULD_NOT_READ_MEDIA_PARAMETERS         = 11,
            COULD_NOT_READ_SAMPLE                   = 12,
            COULD_NOT_WRITE_MEDIA_PARAMETERS        = 13,
            COULD_NOT_WRITE_SAMPLE                  = 14,
            FILE_NOT_OPEN                           = 15,
            INVALID_MEDIA_PROPERTY_SET              = 16,
            INVALID_EXTERNAL_MEDIA_PROPERTY_SET     = 17,
            INSTANCE_DOES_NOT_EXIST                 = 18,
            COULD_NOT_RETRIEVE_COMP_TYPES           = 19,
            COULD_NOT_RETRIEVE_COMP_ATTRIBUTES      = 20,
            SIGNAL_STANDARD_NOT_SUPPORTED_BY_AMT_WRITER = 21,      
            VIDEO_FORMAT_NOT_SUPPORTED_BY_AMT_WRITER= 22, 
            COMPRESSION_FORMAT_NOT_SUPPORTED        = 23,
            COULD_NOT_CREATE_CM_BUF_DESC            = 24,
            COULD_NOT_CREATE_CM_CDF                 = 25,
            COULD_NOT_CREATE_CM_UDF                 = 26,
            COULD_NOT_CREATE_CM_CHANNEL             = 27,
            COULD_NOT_CREATE_CM_DFE                 = 28,
            CM_INVALID_SIGNAL_STANDARD              = 29,
            CM_INVALID_COLOR_SPACE                  = 30,
            CM_INVALID_COLOR_COMPONENT_ORDER        = 31,
            CM_INVALID_CHROMA_SUB_SAMPLING          = 32,
            CM_INVALID_RESOLUTION                   = 33,
            CM_INVALID_COMPONENT_TYPE               = 34,
            CM_INVALID_COMPONENT_RANGE_TYPE         = 35,
            CM_INVALID_BUFFER_FIELD_ORDER           = 36,
            CM_INVALID_BUFFER_LINE_ORIENTATION      = 37,
            CM_INVALID_RASTER_GEOMETRY              = 38,
            CM_INVALID_IS_ALPHA_PRESENT             = 39,
            CM_INVALID_IS_ALPHA_0_TRANSPARENT       = 40,
            CM_COULD_NOT_SET_CDF                    = 41,
            CM_COULD_RETRIEVE_UDF_COUNT             = 42,
            CM_AVX_EXCEPTION_RAISED                 = 43,
            CM_UNKNOWN_EXCEPTION_RAISED             = 44,
            NULL_SESSION_INSTANCE                   = 45,
            INSTANCE_NOT_INITIALIZED                = 46,
            UNSUPPORTED_TRANSCODING_REQUEST         = 47,
            COULD_NOT_LOAD_PLUGINS                  = 48,
            COULD_NOT_UNLOAD_PLUGINS                = 49,

            AAF_DOES_NOT_EXIST                      = 50,
            COULD_NOT_READ_AAF                      = 51,
            UNSUPPORTED_SS_BR_COMBINATION           = 52,
            UNSUPPORTED_COMP_SS_COMBINATION         = 53,
            NO_MXF_FILES_FOUND                      = 54,
            COULD_NOT_COPY_MXF_MEDIA                = 55,
            INSUFFICIENT_INTERPLAY_INFORMATION      = 56,
            COULD_NOT_LOCATE_VIDEO                  = 57,
            COULD_NOT_LOCATE_AUDIO                  = 58,
            COULD_NOT_CHECK_IN_AAF                  = 59,
            COULD_NOT_EXPORT_AAF                    = 60,
            VC3_CM_REQUEST                          = 61,
            COULD_NOT_CREATE_MOB_IDS                = 62,
            COULD_NOT_RETRIEVE_MOB_IDS              = 63,
            MISSING_SHARED_STORAGE_LOCATION         = 64,
            MISSING_INTERPLAY_INFORMATION           = 65,
            PLUGINS_ALREADY_LOADED                  = 66
        };
       
        /// <summary>
        /// A default MediaAttributes writes "CONSTANT BIT RATE", because Constant is member 0.
        /// </summary>
        public enum BitRateModeType
        {
            [XmlEnum(Name = "CONSTANT BIT RATE")] Constant,
            [XmlEnum(Name = "VARIABLE BIT RATE")] Variable
        }

        /// <summary>
        /// WAVE is member 0, so "Avid::WAVE::Uncompressed" is written unless another type is
        /// chosen.
        /// </summary>
        public enum AudioCompressionType
        {
            [XmlEnum(Name = "Avid::WAVE::Uncompressed")] WAVE,
            [XmlEnum(Name = "Avid::AIFC::Uncompressed")] AIFC,
            [XmlEnum(Name = "Avid::PCM::Uncompressed")] PCM
        }
        
        /// <summary>
        /// Passed by ref to native code, which reads the fields in declaration order, so the order
        /// of the two pointers must not change. The wrapper only tests instance and never reads
        /// properties.
        /// </summary>
        public struct Session
        {
            /// <summary>
            /// Zero until a native create call fills it. All instance methods of MediaToolkit use a
            /// zero value to refuse work.
            /// </summary>
            public IntPtr instance;
            public IntPtr properties;
        };
        
		/// <summary>
		/// Serialized into the attribute XML that the create calls receive. The root element is
		/// AmtMediaAttributes with no namespace, and the format element is nested inside it.
		/// </summary>
		[XmlRoot("AmtMediaAttributes", Namespace="")]
        public class MediaAttributes
        {
            public MediaAttributes()
            {
                // Creating Format here means a new object always writes a format element, with
                // Format's own defaults, unless a caller replaces it with null.
                this.format = new Format();
            }

            [XmlElement("format")]
            public Format Format
            {
                get { return format; }
                set { this.format = value; }
            }

            /// <summary>
            /// Not serialized directly; TimeCodeValue writes its string form in its place.
            /// </summary>
            [XmlIgnore]
            public TimeCode TimeCode
            {
                get { return this.timecode; }
                set { this.timecode = value; }
            }

            [XmlElement("timecode")]
            public string TimeCodeValue
            {
                get 
                {
                    if (null == this.timecode)
                    {
                        // With no timecode assigned, this fixed string is written, so the timecode
                        // element is always present.
                        return "00;00;00;00";
                    }
                    return this.timecode.ToString(TimeCode.ShortTimeCodeFormat);
                }
                // This has no meaning for input, but is required for XML serialization.
                set { throw new System.NotImplementedException(); }
            }

            [XmlElement("bitRateMode")]
            public BitRateModeType BitRateMode
            {
                get { return this.bitRateMode; }
                set { this.bitRateMode = value; }
            }

            [XmlElement("framesPerSecond")]
            public double FrameRate
            {
                get { return this.frameRate; }
                set { this.frameRate = value; }
            }
            
            [XmlElement("storedHeight")]
            public int Height
            {
                get { return this.height; }
                set { this.height = value; }
            }

            [XmlElement("storedWidth")]
            public int Width
            {
                get { return this.width; }
                set { this.width = value; }
            }

            [XmlElement("audioTracks")]
            public int AudioTracks
            {
                get { return this.audioTracks; }
                set { this.audioTracks = value; }
            }

            [XmlElement("audioBits")]
            public int AudioBits
            {
                get { return this.audioBits; }
                set { this.audioBits = value; }
            }

            [XmlElement("audioBitRate")]
            public int AudioBitRate
            {
                get { return this.audioBitRate; }
                set { this.audioBitRate = value; }
            }
            
            [XmlElement("audioCompressionType")]
            public MediaToolkit.AudioCompressionType AudioCompressionType
            {
                get { return this.audioCompressionType; }
                set { this.audioCompressionType = value; }
            }
            
            [XmlElement("tapeName")]
            public string TapeName
			{
                get { return this.tape; }
                set { this.tape = value; }
            }

            /// <summary>
            /// Writes this object to XML in memory and returns it as a string, which both create
            /// methods pass to the native side.
            /// </summary>
            public string Serialize()
            {
                MemoryStream stream = new MemoryStream();

                XmlWriterSettings settings = new XmlWriterSettings();
                // The UTF8Encoding(false) setting writes no byte-order mark, so the returned
                // string starts directly with the XML declaration and has no marker character in
                // front of it.
                settings.Encoding = new UTF8Encoding(false);
                
                XmlWriter writer = XmlWriter.Create(stream, settings);
                
                Type type = this.GetType();
                XmlSerializer serializer = new XmlSerializer(type);
                
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // its xsi and xsd namespace declarations to the root element.
                ns.Add(string.Empty, string.Empty);
                serializer.Serialize(writer, this, ns);
                
                // GetBuffer can return an array longer than the data, so only the first
                // stream.Length bytes are decoded.
                return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
            }
            
            private Format format;
            private TimeCode timecode;
            private BitRateModeType bitRateMode;
            /// <summary>
            /// These defaults are what gets serialized when a caller sets nothing: 29.97 frames per
            /// second, 720 by 240 stored size, 2 audio tracks of 16 bits, and 48000 for
            /// audioBitRate.
            /// </summary>
            private double frameRate = 29.97;
            private int height = 240;
            private int width = 720;
            private int audioTracks = 2;
            private int audioBits = 16;
            private int audioBitRate = 48000;
            private MediaToolkit.AudioCompressionType audioCompressionType;
            private string tape;
        };

        /// <summary>
        /// Holds the video format settings, written as the nested format element of
        /// MediaAttributes. Optional and Boolean values go out through their string or
        /// BoolEntryType companion properties.
        /// </summary>
        public class Format
		{
            public Format()
            {
            }

            [XmlElement("mediaFormat")]
            public MediaToolkit.MediaFormatType MediaFormat
            {
                get { return this.mediaFormat; }
                set { this.mediaFormat = value; }
            }
            
            [XmlElement("signalStandard")]
            public MediaToolkit.SignalStandardType SignalStandard
            {
                get { return this.signalStandard; }
                set { this.signalStandard = value; }
            }

            [XmlIgnore]
            public Boolean DropFrame
            {
                get { return dropFrame; }
                set { this.dropFrame = value; }
            }

            /// <summary>
            /// The actual element for the drop-frame setting. Reading maps the Boolean to
            /// BoolEntryType, and writing maps kAVXTrue back to true and anything else to false.
            /// </summary>
            [XmlElement("dropFrame")]
            public BoolEntryType DropFrameValue
            {
                get { return this.dropFrame ? BoolEntryType.True : BoolEntryType.False; }
                set { this.dropFrame = (BoolEntryType.True == value); }
            }
            
            [XmlElement("compressionType")]
            public MediaToolkit.VideoCompressionType CompressionType
            {
                get { return this.compressionType; }
                set { this.compressionType = value; }
            }

            [XmlIgnore]
            public int? DnxBitRate
            {
                get { return this.bitRate; }
                set { this.bitRate = value; }
            }

            /// <summary>
            /// Text form of DnxBitRate; for example, a value of 145 is written as "145".
            /// </summary>
            [XmlElement("dnxhdMbitsPerSecond")]
            public String DnxBitRateValue
            {
                get 
                { 
                    if (this.bitRate.HasValue)
                    {
                        return System.Xml.XmlConvert.ToString(this.bitRate.Value);
                    }

                    // XmlSerializer leaves out an element whose string value is null, so an unset
                    // rate writes no dnxhdMbitsPerSecond element.
                    return null;
                }
                set 
                {
                    // Text that does not parse as an Int32, or null, clears the rate instead of
                    // throwing. For example, "145" sets 145 and "abc" sets null.
                    try
                    {
                        this.bitRate = XmlConvert.ToInt32(value);
                    } 
                    catch (Exception)
                    {
                        this.bitRate = null;
                    }
                }
            }
            
            [XmlIgnore]
            public int? DnxComponentBits
            {
                get { return this.componentBits; }
                set { this.componentBits = value; }
            }

            /// <summary>
            /// Same pattern as DnxBitRateValue: the dnxhdComponentBits element is left out when no
            /// value is set, and unreadable input clears the value.
            /// </summary>
            [XmlElement("dnxhdComponentBits")]
            public String DnxComponentBitsValue
            {
                get 
                {
                    if (this.componentBits.HasValue)
                    {
                        return System.Xml.XmlConvert.ToString(this.componentBits.Value);
                    }

                    return null;
                }
                set 
                {
                    try
                    {
                        this.componentBits = XmlConvert.ToInt32(value);
                    }
                    catch (Exception)
                    {
                        this.componentBits = null;
                    }
                }
            }

            private MediaToolkit.MediaFormatType mediaFormat;
            private MediaToolkit.SignalStandardType signalStandard;
            /// <summary>
            /// Drop frame is on unless a caller turns it off, so a default Format writes kAVXTrue.
            /// </summary>
            private Boolean dropFrame = true;
            private MediaToolkit.VideoCompressionType compressionType;
            private int? bitRate = null;
            private int? componentBits = null;
		}

        /// <summary>
        /// The native session handle pair, filled in by the create calls and passed by ref to every
        /// later call.
        /// </summary>
        private Session session;
        /// <summary>
        /// Set once a native close has been attempted, by CloseFile or Dispose, so that no path
        /// closes the same session twice.
        /// </summary>
        private bool closed;
        private MediaAttributes attributes;
        /// <summary>
        /// Backing field for SharedPath, passed as the shared storage location to both create
        /// calls.
        /// </summary>
        private string path;
        
        #endregion Public structs and enums
    }
}
