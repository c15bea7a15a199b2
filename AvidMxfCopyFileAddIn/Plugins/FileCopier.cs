/*
 * Copies one file to a full target path, choosing a strategy only when the target already exists.
 * In that case the FileExistsAction setting picks replace, make a unique name, or skip; otherwise
 * a plain copy is used. Strategies are stored in a dictionary keyed by the enum member's name,
 * with a separate Default key for the no-collision case.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	class FileCopier
	{

		string sourceFullPath;
		string targetFullPath;
		FileAlreadyExistsAction fileExistsAction;

		Dictionary<string, CopyStrategy> copyStrategies = new Dictionary<string, CopyStrategy>();

		internal FileCopier(string sourceFullPath, string targetFullPath)
		{
			if (string.IsNullOrEmpty(sourceFullPath))
			{
				throw new ArgumentException(sourceFullPath);
			}

			if (string.IsNullOrEmpty(targetFullPath))
			{
				throw new ArgumentException(targetFullPath);
			}

			// The checks run in order: empty source, empty target, missing target folder, missing
			// source; the first one that fails throws.
			if (!Directory.Exists(Path.GetDirectoryName(targetFullPath)))
			{
				throw new DirectoryNotFoundException(targetFullPath);
			}

			if (!File.Exists(sourceFullPath))
			{
				throw new FileNotFoundException(sourceFullPath);
			}

			this.sourceFullPath = sourceFullPath;
			this.targetFullPath = targetFullPath;

			copyStrategies.Add("Default", new DefaultCopyStrategy());
			copyStrategies.Add(FileAlreadyExistsAction.ReplaceExistingFile.ToString(), new ReplaceFileCopyStrategy());
			copyStrategies.Add(FileAlreadyExistsAction.MakeNewFileNameUnique.ToString(), new MakeUniqueFileNameCopyStrategy());
			copyStrategies.Add(FileAlreadyExistsAction.DontCopyTheFile.ToString(), new DoNothingCopyStrategy());
		}

		public FileAlreadyExistsAction FileExistsAction
		{
			get { return fileExistsAction; }
			set { fileExistsAction = value; }
		}

		public void AvidMxfCopyFile()
		{
			// FileExistsAction matters only when the target exists; a value that is not one of the
			// three registered members throws KeyNotFoundException.
			CopyStrategy copyStrategy = File.Exists(targetFullPath) ? copyStrategies[fileExistsAction.ToString()] : copyStrategies["Default"];
			copyStrategy.Copy(sourceFullPath, targetFullPath);
		}

		abstract class CopyStrategy
		{
			public abstract void Copy(string sourceFullPath, string targetFullPath);
		}

		class DefaultCopyStrategy : CopyStrategy
		{
			/// <summary>
			/// File.Copy without overwrite throws IOException if the target exists.
			/// </summary>
			public override void Copy(string sourceFullPath, string targetFullPath)
			{
				if (sourceFullPath == targetFullPath)
				{
					throw new ArgumentException("source path and target path cannot be the same!");
				}
				System.IO.File.Copy(sourceFullPath, targetFullPath);
			}
		}

		class ReplaceFileCopyStrategy : CopyStrategy
		{
			/// <summary>
			/// When source and target are the same path, the file is copied to the user's Personal
			/// folder, the original is deleted and the copy is moved back; otherwise a plain
			/// overwriting copy is used.
			/// </summary>
			public override void Copy(string sourceFullPath, string targetFullPath)
			{
				if (targetFullPath != sourceFullPath)
				{
					System.IO.File.Copy(sourceFullPath, targetFullPath, true);
				}
				else
				{
					string tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.GetFileName(targetFullPath));
					System.IO.File.Copy(sourceFullPath, tempPath);
					System.IO.File.Delete(sourceFullPath);
					System.IO.File.Move(tempPath, targetFullPath);
				}
			}
		}

		class MakeUniqueFileNameCopyStrategy : CopyStrategy
		{
			public override void Copy(string sourceFullPath, string targetFullPath)
			{
				string changedTargetFullPath = MakeUniqueFileName(targetFullPath);
				System.IO.File.Copy(sourceFullPath, changedTargetFullPath);
			}

			/// <summary>
			/// Tries name-000 to name-049 before the extension, 50 candidates in all, then falls
			/// back to a GUID name. For example, with clip.mxf and clip-000.mxf present, the result
			/// is clip-001.mxf. A path that does not exist is returned unchanged.
			/// </summary>
			string MakeUniqueFileName(string fileFullPath)
			{
				if (System.IO.File.Exists(fileFullPath))
				{
					string directory = Path.GetDirectoryName(fileFullPath);
					string fileNameOnly = Path.GetFileNameWithoutExtension(fileFullPath);
					string extension = Path.GetExtension(fileFullPath);

					int counter = 0;

					while (System.IO.File.Exists(fileFullPath))
					{
						if (counter == 50)
						{
							break;
						}

						string tempFileName = String.Format("{0}-{1:D3}{2}", fileNameOnly, counter++, extension);
						fileFullPath = Path.Combine(directory, tempFileName);
					}

					if (System.IO.File.Exists(fileFullPath))
					{
						string randomFileName = Guid.NewGuid().ToString() + extension;
						fileFullPath = Path.Combine(directory, randomFileName);
					}
				}
				return fileFullPath;
			}
		}

		class DoNothingCopyStrategy : CopyStrategy
		{
			public override void Copy(string sourceFullPath, string targetFullPath)
			{
				return;
			}
		}
	}
}
