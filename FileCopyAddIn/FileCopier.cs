namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;
    using System.IO;

    /// <summary>
    /// Copies one written file into the chosen folder as the settings say.
    /// </summary>
    internal static class FileCopier
    {
        /// <summary>
        /// Returns the path written, or null when the target exists and the action is not to copy.
        /// The timestamp, when asked for, follows the name after an underscore; a unique name adds
        /// -000, -001, ... to it.
        /// </summary>
        internal static string Copy(string sourcePath, string folder, FileAlreadyExistsAction action, bool appendDateAndTime)
        {
            string name = Path.GetFileNameWithoutExtension(sourcePath);
            if (appendDateAndTime)
            {
                name += "_" + DateTime.Now.ToString("yyyy-MM-dd H-mm-ss");
            }
            string extension = Path.GetExtension(sourcePath);
            string target = Path.Combine(folder, name + extension);

            if (File.Exists(target))
            {
                if (action == FileAlreadyExistsAction.DontCopyTheFile)
                {
                    return null;
                }
                for (int counter = 0; action == FileAlreadyExistsAction.MakeNewFileNameUnique && File.Exists(target); counter++)
                {
                    target = Path.Combine(folder, String.Format("{0}-{1:D3}{2}", name, counter, extension));
                }
            }

            File.Copy(sourcePath, target, true);
            return target;
        }
    }
}
