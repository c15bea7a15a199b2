using System;
using System.IO;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class StorageTests
    {
        const int MiB = 1 << 20;

        static byte[] Pattern(int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = (byte)(i * 7 + i / 251);
            return data;
        }

        static Clip NewClip(ClipFiles files)
        {
            return new Clip(files.Engine, TimeCode.Parse("10:00:00:00@25"), 1) { Name = "clip", Path = Path.Combine(files.Directory, "clip.essence") };
        }

        static ClipFiles Files(Guid storage)
        {
            EssenceContainer container = new EssenceContainer();
            container.StorageModel = storage;
            return new ClipFiles(container, ClipFiles.Presentation(VideoFormat.DVPAL, HorizontalResolution.C720, VerticalResolution.i576, 25));
        }

        // SAN: data held in the ring buffer goes to disk in whole 2 MiB chunks as it is
        // committed; bytes already on disk are rewritten in place; close writes the rest.
        [Fact]
        public void SanWriterStreamWritesCommittedChunksAndRewritesBytesOnDisk()
        {
            using (ClipFiles files = Files(StorageModel.SAN))
            {
                Clip clip = NewClip(files);
                Container container = files.Engine.Container;
                byte[] data = Pattern(5 * MiB);
                WriterStream stream = container.Storage.GetWriterStream(container.GetWriter(clip, clip.Start, 1), clip.Path, FileOptions.None, StorageModel.EssenceType.Video);
                for (int offset = 0; offset < data.Length; offset += 64 * 1024)
                {
                    stream.Write(data, offset, 64 * 1024);
                    stream.Commit(stream.Position);
                }
                Assert.Equal(4 * MiB, new FileInfo(clip.Path).Length);

                stream.Seek(0, SeekOrigin.Begin);
                stream.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
                stream.Close();

                Array.Copy(new byte[] { 1, 2, 3, 4 }, data, 4);
                Assert.True(data.SequenceEqual(File.ReadAllBytes(clip.Path)));
                Assert.Equal(ClipState.Closed, clip.State);
            }
        }

        // SAN: the reader stream reads through its ring buffer forward, then back before the
        // window it holds.
        [Fact]
        public void SanReaderStreamReadsForwardAndBackAcrossItsCache()
        {
            using (ClipFiles files = Files(StorageModel.SAN))
            {
                Clip clip = NewClip(files);
                byte[] data = Pattern(9 * MiB + 5);
                File.WriteAllBytes(clip.Path, data);
                ReaderStream stream = files.Engine.Container.Storage.GetReaderStream(Reader.CreateReaderFromClip(clip), clip.Path);

                byte[] read = new byte[1000];
                foreach (int position in new[] { 9 * MiB - 2000, 100, 9 * MiB + 5 - 1000 })
                {
                    stream.Seek(position, SeekOrigin.Begin);
                    Assert.Equal(1000, stream.Read(read, 0, 1000));
                    Assert.Equal(new ArraySegment<byte>(data, position, 1000), read);
                }
                Assert.Equal(0, stream.Read(read, 0, 1000));
                stream.Close();
                Assert.Equal(ClipState.Closed, clip.State);
            }
        }

        // SAN: after a read past the ring (8 MiB here), a read at the file start moves the window
        // back to it; a read longer than the ring gives only bytes of the positions asked for.
        [Fact]
        public void SanReaderStreamRewindsToTheFileStartAndReadsAtMostItsCache()
        {
            using (ClipFiles files = Files(StorageModel.SAN))
            {
                Clip clip = NewClip(files);
                byte[] data = Pattern(12 * MiB);
                File.WriteAllBytes(clip.Path, data);
                ReaderStream stream = files.Engine.Container.Storage.GetReaderStream(Reader.CreateReaderFromClip(clip), clip.Path);

                byte[] read = new byte[9 * MiB];
                stream.Seek(10 * MiB, SeekOrigin.Begin);
                Assert.Equal(1000, stream.Read(read, 0, 1000));
                stream.Seek(0, SeekOrigin.Begin);
                Assert.Equal(1000, stream.Read(read, 0, 1000));
                Assert.True(data.Take(1000).SequenceEqual(read.Take(1000)));

                stream.Seek(0, SeekOrigin.Begin);
                int length = stream.Read(read, 0, read.Length);
                Assert.True(length > 0);
                Assert.True(data.Take(length).SequenceEqual(read.Take(length)));
                stream.Close();
            }
        }

        // NAS: written to a temporary file that the storage's thread copies to the clip path;
        // Stop waits for the copy, and the temporary file is removed.
        [Fact]
        public void NasWriterStreamCopiesItsTemporaryFileToTheClipPath()
        {
            using (ClipFiles files = Files(StorageModel.NAS))
            {
                Clip clip = NewClip(files);
                Container container = files.Engine.Container;
                container.TempPath = Path.Combine(files.Directory, "temp");
                Directory.CreateDirectory(container.TempPath);
                byte[] data = Pattern(3 * MiB + 17);

                container.Storage.Start();
                WriterStream stream = container.Storage.GetWriterStream(container.GetWriter(clip, clip.Start, 1), clip.Path, FileOptions.None, StorageModel.EssenceType.All);
                stream.Write(data, 0, data.Length);
                stream.Commit(stream.Position);
                stream.Close();
                container.Storage.Stop();

                Assert.True(data.SequenceEqual(File.ReadAllBytes(clip.Path)));
                Assert.Empty(Directory.GetFiles(container.TempPath));
                Assert.Equal(ClipState.Closed, clip.State);
            }
        }

        // NAS: when the temporary file ends before the bytes counted as committed (here a seek
        // past the ring with nothing written after it), the copy ends at the file's end and Stop
        // returns.
        [Fact]
        public void NasStorageStopsWhenTheTemporaryFileEndsBeforeTheCommittedBytes()
        {
            using (ClipFiles files = Files(StorageModel.NAS))
            {
                Clip clip = NewClip(files);
                Container container = files.Engine.Container;
                byte[] data = Pattern(1000);

                container.Storage.Start();
                WriterStream stream = container.Storage.GetWriterStream(container.GetWriter(clip, clip.Start, 1), clip.Path, FileOptions.None, StorageModel.EssenceType.All);
                stream.Write(data, 0, data.Length);
                stream.Seek(64 * MiB, SeekOrigin.Begin);
                stream.Close();
                System.Threading.Thread stop = new System.Threading.Thread(container.Storage.Stop);
                stop.Start();

                Assert.True(stop.Join(10000));
                Assert.True(data.SequenceEqual(File.ReadAllBytes(clip.Path)));
            }
        }

        // NAS: a clip path in a missing folder fails that copy only; the next stream is copied.
        [Fact]
        public void NasStorageCopiesTheNextStreamAfterATargetThatCannotBeCreated()
        {
            using (ClipFiles files = Files(StorageModel.NAS))
            {
                Clip clip = NewClip(files);
                Container container = files.Engine.Container;
                container.TempPath = Path.Combine(files.Directory, "temp");
                Directory.CreateDirectory(container.TempPath);
                byte[] data = Pattern(1000);

                container.Storage.Start();
                foreach (string path in new[] { Path.Combine(files.Directory, "missing", "clip.essence"), clip.Path })
                {
                    WriterStream stream = container.Storage.GetWriterStream(container.GetWriter(clip, clip.Start, 1), path, FileOptions.None, StorageModel.EssenceType.All);
                    stream.Write(data, 0, data.Length);
                    stream.Commit(stream.Position);
                    stream.Close();
                }
                container.Storage.Stop();

                Assert.True(data.SequenceEqual(File.ReadAllBytes(clip.Path)));
                Assert.Empty(Directory.GetFiles(container.TempPath));
                Assert.Single(files.Errors);
            }
        }
    }
}
