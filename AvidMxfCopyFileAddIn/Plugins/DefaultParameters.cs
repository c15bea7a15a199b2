/*
 * Builds the four default settings of the copy plugin once, in the static constructor, each keyed
 * by its ParameterIDs GUID. It exposes them as a read-only list, which InitializeSettings copies
 * into a fresh Publish, and as typed getters that the add-in uses when a setting is missing.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;

	static class DefaultParameters
	{
		public static readonly ReadOnlyCollection<Obratia.Soa.Vocabulary.Parameter> Parameters;

		static DefaultParameters()
		{
			Collection<Obratia.Soa.Vocabulary.Parameter> parameters = new Collection<Obratia.Soa.Vocabulary.Parameter>();
			Obratia.Soa.Vocabulary.Parameter parameter = new Obratia.Soa.Vocabulary.Parameter(ParameterIDs.MxfCopyFilePath, typeof(string));
			parameter.Name = "FileCopy_MxfPathToCopyTo";
			// Both target folders default to the current user's desktop.
			parameter.Value = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			parameters.Add(parameter);
			parameter = new Obratia.Soa.Vocabulary.Parameter(ParameterIDs.AafCopyFilePath, typeof(string));
			parameter.Name = "FileCopy_AafPathToCopyTo";
			parameter.Value = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			parameters.Add(parameter);
			parameter = new Obratia.Soa.Vocabulary.Parameter(ParameterIDs.FileAlreadyExists, typeof(int));
			parameter.Name = "FileCopy_FileAlreadyExistsAction";
			// Stored as an int, not as the enum; readers cast it with
			// (FileAlreadyExistsAction)(int).
			parameter.Value = 0;
			parameters.Add(parameter);
			parameter = new Obratia.Soa.Vocabulary.Parameter(ParameterIDs.AppendDateAndTimeToFile, typeof(bool));
			parameter.Name = "FileCopy_AppendDateAndTimeToFile";
			parameter.Value = false;
			parameters.Add(parameter);
			Parameters = new ReadOnlyCollection<Obratia.Soa.Vocabulary.Parameter>(parameters);
		}

		/// <summary>
		/// The getters find their entry by GUID. All four entries are added above, so
		/// FirstOrDefault never returns null here, and the casts match the types the parameters
		/// were created with.
		/// </summary>
		static public string MxfCopyFilePath
		{
			get
			{
				Obratia.Soa.Vocabulary.Parameter parameter = Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.MxfCopyFilePath);
				return (string)parameter.Value;
			}
		}

		static public string AafCopyFilePath
		{
			get
			{
				Obratia.Soa.Vocabulary.Parameter parameter = Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.AafCopyFilePath);
				return (string)parameter.Value;
			}
		}

		static public bool AppendDateAndTime
		{
			get
			{
				Obratia.Soa.Vocabulary.Parameter parameter = Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.AppendDateAndTimeToFile);
				return (bool)parameter.Value;
			}
		}

		static public FileAlreadyExistsAction FileAlreadyExistsAction
		{
			get
			{
				Obratia.Soa.Vocabulary.Parameter parameter = Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.FileAlreadyExists);
				return (FileAlreadyExistsAction)(int)parameter.Value;
			}
		}
	}
}
