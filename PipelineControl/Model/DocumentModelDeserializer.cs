/*
 * Turns a file path into a typed DocumentModel, picking the document kind from the file extension.
 * The constructor registers one factory per model type in a dictionary. Deserialize asks
 * GetDocumentModelFactory, which switches on the extension and looks up that dictionary. The
 * chosen factory reads the file with Document.Deserialize for its concrete document type and wraps
 * the result, together with the MainModel, in the matching model. An unrecognized extension gives
 * null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.Model
{
	public class DocumentModelDeserializer
	{
		/// <summary>
		/// Each subclass pairs one concrete document type with the model type that wraps it.
		/// </summary>
		private abstract class DocumentModelFactory
		{
			public abstract DocumentModel Deserialize(string filePath, MainModel mainModel);
		}

		private class ScheduleDocumentModelFactory : DocumentModelFactory
		{
			public override DocumentModel Deserialize(string filePath, MainModel mainModel)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				// If the deserialized object is not a ScheduleDocument, the `as` cast on the next
				// line hands null to the model constructor instead of throwing.
				Document document = Document.Deserialize (typeof(ScheduleDocument), fileInfo);
				return new ScheduleDocumentModel(document as ScheduleDocument, mainModel);
			}
		}

		private class TriggerDocumentModelFactory : DocumentModelFactory
		{
			public override DocumentModel Deserialize(string filePath, MainModel mainModel)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				Document document = Document.Deserialize (typeof(TriggerDocument), fileInfo);
				return new TriggerDocumentModel(document as TriggerDocument, mainModel);
			}
		}

		private class LogDocumentModelFactory : DocumentModelFactory
		{
			public override DocumentModel Deserialize(string filePath, MainModel mainModel)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				Document document = Document.Deserialize (typeof(LogDocument), fileInfo);
				return new LogDocumentModel(document as LogDocument, mainModel);
			}
		}

		private class PrintDocumentModelFactory : DocumentModelFactory
		{
			public override DocumentModel Deserialize(string filePath, MainModel mainModel)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				Document document = Document.Deserialize (typeof(PrintDocument), fileInfo);
				return new PrintDocumentModel(document as PrintDocument, mainModel);
			}
		}

		private class ControlledPlayoutDocumentModelFactory : DocumentModelFactory
		{
			public override DocumentModel Deserialize(string filePath, MainModel mainModel)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				Document document = Document.Deserialize (typeof(ControlledPlayoutDocument), fileInfo);
				return new ControlledPlayoutDocumentModel(document as ControlledPlayoutDocument, mainModel);
			}
		}

		private class TestSetDocumentModelFactory : DocumentModelFactory
		{
			public override DocumentModel Deserialize(string filePath, MainModel mainModel)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				Document document = Document.Deserialize (typeof(TestSetDocument), fileInfo);
				return new TestSetDocumentModel (document as TestSetDocument, mainModel);
			}
		}
		
		/// <summary>
		/// Keyed by model type, not by extension; the extension-to-type mapping lives only in
		/// GetDocumentModelFactory.
		/// </summary>
		Dictionary<Type, DocumentModelFactory> documentFactories;

		public DocumentModelDeserializer()
		{
			// Dictionary.Add throws on a duplicate key, so each model type can be registered only
			// once.
			documentFactories = new Dictionary<Type, DocumentModelFactory>();
			documentFactories.Add(typeof(ScheduleDocumentModel), new ScheduleDocumentModelFactory());
			documentFactories.Add(typeof(TriggerDocumentModel), new TriggerDocumentModelFactory());
			documentFactories.Add(typeof(LogDocumentModel), new LogDocumentModelFactory());
			documentFactories.Add(typeof(PrintDocumentModel), new PrintDocumentModelFactory());
			documentFactories.Add(typeof(ControlledPlayoutDocumentModel), new ControlledPlayoutDocumentModelFactory());
			documentFactories.Add(typeof(TestSetDocumentModel), new TestSetDocumentModelFactory());
		}

		/// <summary>
		/// Returns null only for an unmatched extension; any exception from reading or parsing the
		/// file propagates to the caller.
		/// </summary>
		public DocumentModel Deserialize(string filePath, MainModel mainModel)
		{
			DocumentModelFactory factory = GetDocumentModelFactory(filePath);
			DocumentModel documentModel = null;

			if (factory != null)
			{
				documentModel = factory.Deserialize(filePath, mainModel);
			}

			return documentModel;
		}

		private DocumentModelFactory GetDocumentModelFactory(string filePath)
		{
			DocumentModelFactory retVal = null;

			// Path.GetExtension keeps the leading dot, and the string switch is case-sensitive.
			// "tape1.pipelinelog" yields ".pipelinelog" and the log factory, but
			// "tape1.PipelineLog" matches no case and leaves retVal null.
			switch (Path.GetExtension(filePath))
			{
				case ".pipelineschedule":
					// The indexer throws KeyNotFoundException if the constructor did not register
					// this type, so every case here needs a matching Add.
					retVal = documentFactories[typeof(ScheduleDocumentModel)];
					break;

				case ".pipelinetrigger":
					retVal = documentFactories[typeof(TriggerDocumentModel)];
					break;

				case ".pipelinelog":
					retVal = documentFactories[typeof(LogDocumentModel)];
					break;

				case ".pipelineprint":
					retVal = documentFactories[typeof(PrintDocumentModel)];
					break;
				case ".pipelinecontrolledplayout":
					retVal = documentFactories[typeof(ControlledPlayoutDocumentModel)];
					break;
				case ".pipelinetestset":
					retVal = documentFactories [typeof(TestSetDocumentModel)];
					break;
			}

			return retVal;
		}
	}
}
