using System.IO;

namespace Obratia.Soa.Application.Pipeline.Diagnostics
{
    /// <summary>
    /// A log file stream that, once the file would pass maxFileSize bytes, moves the file to a
    /// numbered backup (name.1.ext is the newest) and starts it again empty. At most maxFileCount
    /// files are kept, the current one included.
    /// </summary>
    public class FileStreamWithBackup : FileStream
    {
        public FileStreamWithBackup(string path, string fileName, FileMode mode, int maxFileCount, int maxFileSize)
            : base(path, mode == FileMode.Append ? FileMode.OpenOrCreate : mode, FileAccess.Write, FileShare.ReadWrite)
        {
            // Append is opened as OpenOrCreate at the end, since an Append stream can't be emptied.
            if (mode == FileMode.Append)
            {
                Seek(0, SeekOrigin.End);
            }
            this.fileName = fileName;
            this.maxFileCount = maxFileCount;
            this.maxFileSize = maxFileSize;
        }

        public override void Write(byte[] array, int offset, int count)
        {
            if (Position > 0 && Position + count > maxFileSize)
            {
                Backup();
            }
            base.Write(array, offset, count);
        }

        private void Backup()
        {
            Flush();
            for (int index = maxFileCount - 1; index > 0; index--)
            {
                string older = GetBackupPath(index);
                if (index == maxFileCount - 1)
                {
                    File.Delete(older);
                }
                else if (File.Exists(older))
                {
                    File.Move(older, GetBackupPath(index + 1));
                }
            }
            if (maxFileCount > 1)
            {
                File.Copy(Name, GetBackupPath(1));
            }
            SetLength(0);
        }

        private string GetBackupPath(int index)
        {
            return Path.Combine(Path.GetDirectoryName(Name),
                Path.GetFileNameWithoutExtension(fileName) + "." + index + Path.GetExtension(fileName));
        }

        private readonly string fileName;
        private readonly int maxFileCount;
        private readonly int maxFileSize;
    }
}
