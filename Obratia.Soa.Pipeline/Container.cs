using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using System.Globalization;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines a container abstraction for supporting all the media formats a capture engine can output.
  /// </summary>
  public abstract class Container
  {
    /// <summary>
    /// Name of the storage location.
    /// </summary>
    private string path;

    /// <summary>
    /// Name of the temporary path location.
    /// </summary>
    private string temp;

    /// <summary>
    /// Reference to the instantiated storage evaluation object.
    /// </summary>
    protected StorageModel storage;

    /// <summary>
    /// Gets the name of the supported format.
    /// </summary>
    public abstract string Name { get; }

    /// <summary>
    /// Gets the extensions to use for media files.
    /// </summary>
    public abstract string Extension { get; }

    /// <summary>
    /// Query if this object supports a media format.
    /// </summary>
    /// <param name="format">Video format.</param>
    /// <param name="horizontal">Frame width.</param>
    /// <param name="vertical">Frame height.</param>
    /// <param name="rate">Frame rate.</param>
    /// <returns>True if supported.</returns>
    public abstract bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate);

    /// <summary>
    /// Determine the transport profile for video.
    /// </summary>
    /// <returns>The video profile for the presentation.</returns>
    public abstract RtpProfile GetVideoProfile(Presentation presentation);

    /// <summary>
    /// Gets the filesystem write-behind caching mode to use for clip writers.
    /// </summary>
    private System.IO.FileOptions fileOptions = System.IO.FileOptions.WriteThrough;
    public System.IO.FileOptions FileOptions
    {
      get { return fileOptions; }
      set { fileOptions = value; }
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public Container()
    {
    }

    /// <summary>
    /// Gets or sets storage activity type.
    /// </summary>
    [Obratia.Soa.Vocabulary.PropertyIdentifier("B5F03EB8-FA0E-4a20-A77B-5CFBF08163B4")]
    public virtual Guid StorageModel
    {
      get
      {
        return storage == null ? Guid.Empty : storage.Identifier;
      }
      set
      {
        // While the storage is active the model cannot change; the new value is ignored without an
        // error.
        if(storage != null && storage.IsActive)
          return;

        // Only DAS, SAN and NAS are accepted; any other Guid, including Guid.Empty, throws.
        if(value == Obratia.Soa.Pipeline.StorageModel.DAS)
          storage = new DirectAttachedStorage(this);
        else if(value == Obratia.Soa.Pipeline.StorageModel.SAN)
          storage = new StorageAreaNetwork(this);
        else if(value == Obratia.Soa.Pipeline.StorageModel.NAS)
          storage = new NetworkAttachedStorage(this);
        else
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Gets or sets the media file path to serialize to.
    /// </summary>
    [Obratia.Soa.Vocabulary.PropertyIdentifier("AE2E2433-E1E5-4627-BBE2-835E22FAE756")]
    public string Path
    {
      get
      {
        return path;
      }
      set
      {
        path = value;
      }
    }

    /// <summary>
    /// Gets or sets the non-negudiated temporary path to serialize to.
    /// </summary>
    [Obratia.Soa.Vocabulary.PropertyIdentifier("FD11A265-F8B3-4ded-8626-8F1FE53CB109")]
    public string TempPath
    {
      get
      {
        return temp;
      }
      set
      {
        temp = value;
      }
    }

    /// <summary>
    /// Gets the storage evaluation model implementation.
    /// </summary>
    public StorageModel Storage
    {
      get
      {
        return storage;
      }
    }

    /// <summary>
    /// Gets the filter to determine if an audio format is supported or not.
    /// </summary>
    /// <param name="format">Audio format.</param>
    /// <param name="channels">Number of channels.</param>
    /// <param name="rate">Sample rate.</param>
    /// <returns>True for supported formats.</returns>
    public virtual bool SupportsAudio(AudioFormat format, int channels, int rate)
    {
      switch(format)
      {
      case AudioFormat.AudioFormat24BitPCM:
      case AudioFormat.AudioFormat20BitPCM:
        return true;
      case AudioFormat.AudioFormatSowt:
      case AudioFormat.AudioFormatTwos:
        return true;
      }
      return false;
    }

    /// <summary>
    /// Gets a value indicating if the list of audio tracks from the input presentation
    /// is supported by the container.
    /// </summary>
    public virtual bool SupportsAudioTracks(List<Presentation.AudioTrack> audioTracks)
    {
      return audioTracks.Count == 1;
    }

    /// <summary>
    /// Gets the distance from first after first stored sample from capture.
    /// </summary>
    public virtual long WriterDelay
    {
      get { return storage.WriterDelay; }
    }

    /// <summary>
    /// Determine the transport profile for audio.
    /// </summary>
    /// <returns>The audio profile for the presentation.</returns>
    public virtual RtpProfile GetAudioProfile(Presentation presentation)
    {
      // Audio is always described as PCM, using the presentation's own format, channels and rates.
      return new PcmAudioProfile(presentation.AudioFormat, presentation.Channels, presentation.SampleSize, presentation.SampleRate, presentation.TimeScale, presentation.FrameDuration);
    }

    /// <summary>
    /// Determine the transport profile for application.
    /// </summary>
    /// <returns>The application profile for the presentation.</returns>
    public virtual RtpProfile GetApplicationProfile(Presentation presentation)
    {
      switch(presentation.ApplicationFormat)
      {
      case ApplicationFormat.Atom:
        return new PipelineAtomProfile(presentation.TimeScale, presentation.FrameDuration);
      case ApplicationFormat.Sony:
        return new PipelineSonyProfile(presentation.TimeScale, presentation.FrameDuration);
      }
      // Null means the presentation's application format has no profile here.
      return null;
    }

    /// <summary>
    /// Get the frame buffer size.
    /// </summary>
    public virtual int GetFrameSize(Presentation presentation)
    {
      return presentation.FrameSize;
    }

    /// <summary>
    /// Gets the container information.
    /// </summary>
    /// <returns>The container.</returns>
    public virtual Obratia.Soa.Vocabulary.Container GetContainer()
    {
      Obratia.Soa.Vocabulary.Container container = new Obratia.Soa.Vocabulary.Container();
      container.Identifier = Obratia.Soa.Vocabulary.CollectionIdentifierAttribute.FromType(GetType());
      container.Name = Name;
      container.Extensions = Extension;

      // Each parameter is keyed by the PropertyIdentifier Guid on the property, so SetContainer
      // can find it again by the same key.
      Guid id = Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(GetType(), "StorageModel");
      Parameter p = container.AddParameter(id, typeof(Guid));
      p.Name = "Storage Model";
      p.Value = StorageModel;

      id = Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(GetType(), "Path");
      p = container.AddParameter(id, typeof(string));
      p.Name = "Storage Path";
      p.Value = Path;

      id = Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(GetType(), "TempPath");
      p = container.AddParameter(id, typeof(string));
      p.Name = "Temp Path";
      p.Value = TempPath;

      return container;
    }

    /// <summary>
    /// Sets the container information.
    /// </summary>
    /// <param name="container">Container to set.</param>
    public virtual void SetContainer(Obratia.Soa.Vocabulary.Container container)
    {
      // A container saved for another type is rejected before any property is changed.
      if(container.Identifier != Obratia.Soa.Vocabulary.CollectionIdentifierAttribute.FromType(GetType()))
        throw new ArgumentException("Incorrect container identifier");

      Guid id = Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(GetType(), "StorageModel");
      Parameter p = container[id];
      // StorageModel goes through its setter, which throws on an unknown model and is ignored
      // while storage is active.
      if(p != null)
        StorageModel = (Guid) p.Value;

      id = Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(GetType(), "Path");
      p = container[id];
      if(p != null)
        Path = p.Value as string;

      id = Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(GetType(), "TempPath");
      p = container[id];
      if(p != null)
        TempPath = p.Value as string;
    }
    
    /// <summary>
    /// Initilalize the storage asset.
    /// </summary>
    public virtual void Start()
    {
      // The path must be set and must exist before any storage work starts.
      if(this.path == null)
        throw new InvalidOperationException("Storage path not initialized");
      if(!Directory.Exists(this.path))
        throw new InvalidOperationException("Storage path does not exist");
      // With no temp path set, the system temp folder is used; only NAS requires the temp folder
      // to exist.
      if(this.temp == null)
        this.temp = System.IO.Path.GetTempPath();
      if(StorageModel == Pipeline.StorageModel.NAS && !Directory.Exists(this.temp))
        throw new InvalidOperationException("Temporary storage path does not exist");

      if(storage != null)
        storage.Start();
    }

    /// <summary>
    /// End access to storage asset.
    /// </summary>
    public virtual void Stop()
    {
      if(storage != null)
        storage.Stop();
    }

    /// <summary>
    /// Sanitize a partial path and filename component.
    /// </summary>
    /// <param name="partialFilename">File name or part of a file name.</param>
    /// <returns>File name or part of a file name purged of all restricted characters and suitable for file system path names.</returns>
    public static string SanitizePartialFilename(string partialFilename)
    {
      // Must not be null
      if(partialFilename == null)
        partialFilename = "Untitled";

      // We cannot trust .NET invariant as this varies with supported OS versions.
      char[] restrictedChars = GetInvalidFileNameChars();

      // Replace every restricted character
      foreach(char restrictedChar in restrictedChars)
        partialFilename = partialFilename.Replace(restrictedChar, '-');

      // we absolutely cannot have { or }
      partialFilename = partialFilename.Replace("{", "{{");
      // Braces are doubled because the result becomes part of a string.Format pattern; a single
      // brace would break formatting or act as a placeholder.
      partialFilename = partialFilename.Replace("}", "}}");

      return partialFilename;
    }

    /// <summary>
    /// Create a valid media path for a clip.
    /// </summary>
    /// <param name="clip">Instance of clip to name.</param>
    /// <param name="directory">Storage directory location.</param>
    /// <returns>Path to clip file.</returns>
    public string CreateClipPath(Clip clip, string directory)
    {
      // The counter starts at 1, and the counter value used is discarded.
      return this.CreateClipPath(clip, directory, 1, out uint counterUsed);
    }

    /// <summary>
    /// Create a valid media path for a clip.
    /// </summary>
    /// <param name="clip">Instance of clip to name.</param>
    /// <param name="directory">Storage directory location.</param>
    /// <param name="counterStart">First counter value to try.</param>
    /// <param name="counterUsed">Counter value used in the path.</param>
    /// <returns>Path to clip file.</returns>
    public string CreateClipPath(Clip clip, string directory, uint counterStart, out uint counterUsed)
    {
      if (directory == null)
        directory = this.Path;

      try
      {
        // A relative directory is resolved against the current directory when that folder exists;
        // otherwise the directory is used as given, and any error is ignored.
        string relative = System.IO.Path.Combine(Directory.GetCurrentDirectory(), directory);
        if(Directory.Exists(relative))
          directory = relative;
      }
      catch(Exception)
      {
      }

      string name;
      counterUsed = 0;

      name = clip.Name;
      try
      {
        // Possibly tokenized
        XDocument.Parse(name);
        TokensDocument doc = Document.Deserialize(typeof(Obratia.Soa.Vocabulary.Tokens.TokensDocument), name) as TokensDocument;

        string formatString = "";
        bool containsCounter = false;
        foreach(Token token in doc.Tokens)
        {
          // Build a format specifier for this token.
          string formatSpecifierString = this.GetFormatSpecifierString(token);

          // Add token format with escaped chars for file names
          if(token is Literal)
          {
            // Literals are sanitized, which doubles their braces so they survive string.Format;
            // only the counter adds a real placeholder.
            formatString += Container.SanitizePartialFilename(token.Value);
          }
          else if(token is Obratia.Soa.Vocabulary.Tokens.Counter)
          {
            formatString += "{0:" + formatSpecifierString + "}";
            containsCounter = true;
          }
          else if(token is Obratia.Soa.Vocabulary.Tokens.Framerate)
            formatString += clip.Engine.Presentation.FrameRate.ToString(formatSpecifierString) + " FPS";
          else if(token is Obratia.Soa.Vocabulary.Tokens.MarkIn)
            formatString += Container.SanitizePartialFilename(clip.Start.ToString(formatSpecifierString));
          else if(token is Obratia.Soa.Vocabulary.Tokens.MarkOut)
            formatString += Container.SanitizePartialFilename(clip.End.ToString(formatSpecifierString));
          else if(token is Obratia.Soa.Vocabulary.Tokens.Date)
            formatString += Container.SanitizePartialFilename(DateTime.Today.ToString(formatSpecifierString, DateTimeFormatInfo.InvariantInfo));
          else if(token is Obratia.Soa.Vocabulary.Tokens.Pipeline)
            formatString += Container.SanitizePartialFilename(clip.Engine.Presentation.Pipeline);
          else if(token is Obratia.Soa.Vocabulary.Tokens.Tape)
          {
            if(clip.Tape != null)
              formatString += Container.SanitizePartialFilename(clip.Tape);
          }
          else if(token is Obratia.Soa.Vocabulary.Tokens.Codec)
          {
            // Replaces codec with video category or video format itself
            QuickTimePresentation.Video video = QuickTimePresentation.VideoFormats.SelectMany((Func<QuickTimePresentation.Video[], IEnumerable<QuickTimePresentation.Video>>)(i => i)).FirstOrDefault((Func<QuickTimePresentation.Video, bool>)(v => v.Format == clip.Engine.Presentation.VideoFormat));
            // When no entry matches, FirstOrDefault returns the default value and its Format is 0,
            // so the raw video format name is used.
            if(video.Format == 0)
              formatString += Container.SanitizePartialFilename(clip.Engine.Presentation.VideoFormat.ToString());
            else
              formatString += Container.SanitizePartialFilename(video.Category.ToString());
          }
          else if(token is Obratia.Soa.Vocabulary.Tokens.Time)
            formatString += Container.SanitizePartialFilename(DateTime.Now.ToString(formatSpecifierString, DateTimeFormatInfo.InvariantInfo));
        }

        // The counter goes up until a name that is not taken is found. Names without a counter are
        // returned on the first try, even if the file exists.
        int fails = 0;
        uint count = counterStart;
        while(true)
        {
          name = string.Format(formatString, count);

          // append extensions
          if(this.Extension != null)
            name = name + "." + this.Extension;

          // read proper file name
          string path = System.IO.Path.Combine(directory, name);
          if(containsCounter)
          {
            try
            {
              if(!System.IO.File.Exists(path) && !Directory.Exists(path))
              {
                counterUsed = count;
                return path;
              }
            }
            catch(Exception)
            {
              // File system errors are tolerated up to MAX_FS_FAIL times; past that the error goes
              // to the fallback naming below.
              if(fails++ > MAX_FS_FAIL)
              {
                throw new Exception("Many file system errors encountered.");
              }
            }
          }
          else
          {
            if(!containsCounter || (!System.IO.File.Exists(path) && !Directory.Exists(path)))
              return path;
          }
          // A uint counter wraps to 0 after its maximum instead of throwing.
          count++;
        }
      }
      catch(Exception)
      {
        // Fallback: the clip name is tried with the extension, then as name-0 through name-9, and
        // finally with a timestamp suffix that is returned without checking whether it exists.
        for(int i = 0; i < 11; i++)
        {
          name = System.IO.Path.ChangeExtension(name, this.Extension);
          string path = System.IO.Path.Combine(directory, name);
          if(!System.IO.File.Exists(path) && !Directory.Exists(path))
            return path;
          name = string.Format("{0}-{1}", clip.Name, i);
        }
        name = string.Format("{0}-{1}", clip.Name, DateTime.Now.ToString("yyyy-MM-dd-hhmmss-ffffff"));
        name = System.IO.Path.ChangeExtension(name, this.Extension);

        return System.IO.Path.Combine(directory, name);
      }
    }
    const int MAX_FS_FAIL = 32;
    
    /// <summary>
    /// Resolve any variables/tokens in the clip name and set the clip path.
    /// </summary>
    /// <param name="clip">Clip to set name or path on.</param>
    public virtual void SetClipPath(Clip clip)
    {
      // A clip that has a path but no name keeps its path.
      if(clip.Name == null && clip.Path != null)
        return;

      // A TriggerEngine clip that already has both a name and a path keeps them.
      if(clip.Name != null && clip.Path != null && clip.Engine is TriggerEngine)
        return;

      if(clip.Name == null)
      {
        // A random name is used, with its extension removed so it does not clash with the
        // container's extension.
        clip.Name = System.IO.Path.GetRandomFileName();
        clip.Name = System.IO.Path.ChangeExtension(clip.Name, null);
      }

      if(this.Path == null)
        throw new InvalidOperationException("Storage path has not been initialized");

      clip.Path = CreateClipPath(clip, null);
    }

    /// <summary>
    /// Get a clip reader for container type.
    /// </summary>
    /// <param name="clip">Clip instance.</param>
    /// <returns>Container clip reader.</returns>
    public virtual Reader GetReader(Clip clip)
    {
      return null;
    }

    /// <summary>
    /// Setup a container agnostic reader stream.
    /// </summary>
    protected virtual ReaderStream GetReaderStream(Reader reader, string path)
    {
      return storage.GetReaderStream(reader, path);
    }


    /// <summary>
    /// Get a clip writer for container type.
    /// </summary>
    /// <param name="clip">Clip instance to record.</param>
    /// <param name="start">Time for start of recording.</param>
    /// <param name="duration">Number of frames to record.</param>
    /// <returns>Container clip writer.</returns>
    public virtual Writer GetWriter(Clip clip, TimeCode start, int duration)
    {
      return null;
    }

    /// <summary>
    /// Setup a container agnostic capture stream.
    /// </summary>
    protected virtual WriterStream GetWriterStream(Writer writer, string path, StorageModel.EssenceType essenceFlags)
    {
      return storage.GetWriterStream(writer, path, fileOptions, essenceFlags);
    }

    /// <summary>
    /// Helper method for extracting the frame format string from a token.
    /// </summary>
    /// <param name="token">The token to get the format from.</param>
    /// <returns>The frame format string or empty string if no format exists.</returns>
    private string GetFormatSpecifierString(Obratia.Soa.Vocabulary.Tokens.Token token)
    {
      string formatString = string.Empty;

      if(token.SelectedFormat != null)
      {
        Obratia.Soa.Vocabulary.Tokens.TokenFormat id = token.SelectedFormat.Format;
        // The format string comes from the TokenFormatString attribute on the enum field; a token
        // with no selected format or no attribute gives an empty specifier, which means default
        // formatting.
        System.Reflection.FieldInfo fi = typeof(Obratia.Soa.Vocabulary.Tokens.TokenFormat).GetField(Enum.GetName(typeof(Obratia.Soa.Vocabulary.Tokens.TokenFormat), id));

        object[] attr = fi.GetCustomAttributes(typeof(Obratia.Soa.Vocabulary.Tokens.TokenFormatStringAttribute), false);
        if(attr != null && attr.Length > 0)
        {
          Obratia.Soa.Vocabulary.Tokens.TokenFormatStringAttribute format = attr[0] as Obratia.Soa.Vocabulary.Tokens.TokenFormatStringAttribute;
          formatString = format.FormatString;
        }
      }
      return formatString;
    }

    /// <summary>
    /// Sanitizes the file name chars since we can't trust .NET invariant.
    /// </summary>
    /// <returns>The invalid file name chars.</returns>
    private static char[] GetInvalidFileNameChars()
    {
      char[] list = System.IO.Path.GetInvalidFileNameChars();
      List<char> restrictedList = new List<char>(list);

      // '#', '=' and ',' are also replaced, in addition to the platform's invalid file name
      // characters.
      if(!restrictedList.Contains('#'))
        restrictedList.Add('#');

      if(!list.Contains('='))
        restrictedList.Add('=');

      if(!list.Contains(','))
        restrictedList.Add(',');

      return restrictedList.ToArray();
    }
  }
}
