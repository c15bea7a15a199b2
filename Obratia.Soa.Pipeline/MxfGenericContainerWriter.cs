using System;

using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Net;
using Obratia.Soa.IO;
using System.IO;
using System.Threading;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Abstract base class for GenericContainer MXF file writers 
    /// </summary>
    public abstract class MxfGenericContainerWriter : Writer
    {
        public class FileInfoUpdater
        {
            string path;
            DateTime lastWriteTime;

            public FileInfoUpdater(string path, DateTime lastWriteTime)
            {
                this.path = path;
                this.lastWriteTime = lastWriteTime;
            }

            public void Start()
            {
                System.Threading.Thread t = new Thread(UpdateThread);
                t.Start();
            }

            public void UpdateThread()
            {
                for(int i =0; i<10; i++)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        fi.LastWriteTime = lastWriteTime;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Guid for the default Open Generic Container asset
        /// </summary>
        public static Guid Open = new Guid("B55216D9-45B8-4e04-8B4F-7247C1F90045");

        /// <summary>
        /// Guid for the Closed Generic Container asset
        /// </summary>
        public static Guid Closed = new Guid("09B0398C-D4F4-4742-A4EC-1E3522B19FDF");

        /// <summary>
        /// Libarary container for this Writer
        /// </summary>
        protected MxfGenericContainer container;

        /// <summary>
        /// GenericContainerWriter used by this Writer
        /// </summary>
        protected GenericContainerWriter writer;

        /// <summary>
        /// Stream used by this Writer
        /// </summary>
        protected WriterStream stream;
        
        /// <summary>
        /// Create a new instance for the specified MxfGenericContainer and Clip
        /// </summary>
        /// <param name="container">The container component</param>
        /// <param name="clip"></param>
        public MxfGenericContainerWriter(MxfGenericContainer container, GenericContainerWriter writer, Clip clip, TimeCode start, int duration)
            : base(clip, start, duration)
        {
            this.container = container;
            this.writer = writer;
        }

        /// <summary>
        /// Close's any open streams resources
        /// </summary>
        public override void Dispose()
        {
            Close();
        }
         
        /// <summary>
        /// Close's any open streams resources
        /// </summary>
        protected void Close()
        {
            if (stream != null)
                stream.Close();

            stream = null;
        }
    
        /// <summary>
        /// Do indexing
        /// </summary>
        public override void WriteIndex(TimeCode time)
        {
            duration -= (time - start.TotalFrames).TotalFrames;
            start = time;

            stream = container.GetWriterStream(this);

            // Reset the timecode!
            writer.StartingTimeCode = start;
            writer.Duration = duration;

            writer.WriteHeaderPartition(stream);
        }

        /// <summary>
        /// Begin media 
        /// </summary>
        public override void BeginMedia(TimeCode time)
        {
            duration = 0;
        }

        /// <summary>
        /// Write a sample 
        /// </summary>
        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            if (stream == null)
                return;

            byte[] atom = null;
            int viteVancSize = 0;
            if (application is PipelineAtomFrame)
            {
                Atom a;
                if (container.VancSize > 0)
                    a = (application as PipelineAtomFrame).GetAtom(AtomType.Vite_Vanc);
                else
                    a = (application as PipelineAtomFrame).GetAtom(AtomType.Cdsi_Vanc);

                if (a != null)
                {
                    atom = a.Data;
                    viteVancSize = atom.Length;
                }
            }

            writer.WriteContentPackage(stream, time, video.Buffer, video.Length, audio.Buffer, audio.Length, atom, viteVancSize);
            duration++;

            stream.Commit(stream.Length);
        }
    }

    /// <summary>
    /// Class for open Mxf Generic Container asset writers
    /// </summary>
    public class MxfOpenGenericContainerWriter : MxfGenericContainerWriter
    {
        /// <summary>
        /// Create a new instance for the specified MxfGenericContainer and Clip
        /// </summary>
        /// <param name="container">The container component</param>
        /// <param name="clip"></param>
        public MxfOpenGenericContainerWriter(MxfGenericContainer container, GenericContainerWriter writer, Clip clip, TimeCode start, int duration)
            : base(container, writer, clip, start, duration)
        {
        }
     
        /// <summary>
        /// Save the index after writing the media
        /// </summary>
        public override void EndMedia()
        {
            // Cannot index if end session without any media being written
            if (stream == null)
                return;

            writer.WriteFooterPartition(stream);

            DateTime lastWriteTime = System.IO.Directory.GetLastWriteTime(clip.Path);
            Close();

            FileInfoUpdater fileInfoUpdater = new FileInfoUpdater(clip.Path, lastWriteTime);
            fileInfoUpdater.Start();
        }
    }
    /// <summary>
    /// Class for closed Mxf Generic Container asset writers
    /// </summary>
    public class MxfClosedGenericContainerWriter : MxfGenericContainerWriter
    {
        /// <summary>
        /// Create a new instance for the specified MxfGenericContainer and Clip
        /// </summary>
        public MxfClosedGenericContainerWriter(MxfGenericContainer container, GenericContainerWriter writer, Clip clip, TimeCode start, int duration)
            : base(container, writer, clip, start, duration)
        {
        }

        /// <summary>
        /// Write the footer with the written duration, then the header again, now pointing at the
        /// footer.
        /// </summary>
        public override void EndMedia()
        {
            if (stream == null)
                return;

            writer.Duration = duration;
            writer.WriteFooterPartition(stream);

            stream.Seek(0, SeekOrigin.Begin);
            writer.WriteHeaderPartition(stream);

            Close();
        }
    }
}
