using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Engine event args, enhanced by the vocabulary document base that led to the event.
    /// </summary>
    public class VocabularyEngineEventArgs : EngineEventArgs
    {
        /// <summary>
        /// The vocabulary document base.
        /// </summary>
        private DocumentBase documentBase;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="engineEventArgs">The engine event arguments.</param>
        /// <param name="documentBase">The vocabulary document base.</param>
        public VocabularyEngineEventArgs(EngineEventArgs engineEventArgs, DocumentBase documentBase)
            : base(engineEventArgs.State, engineEventArgs.Operation)
        {
            // Only State and Operation are passed on from the given arguments. Extra data on a
            // derived type, such as a WriterEventArgs writer, is not kept. The given arguments
            // must not be null.
            this.documentBase = documentBase;
        }

        /// <summary>
        /// Gets the vocabulary documentBase.
        /// </summary>
        /// <value>
        /// The vocabulary documentBase.
        /// </value>
        public DocumentBase DocumentBase
        {
            get { return documentBase; }
        }
    }
}
