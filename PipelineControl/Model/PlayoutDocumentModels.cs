namespace Obratia.Soa.Application.Pipeline.Model {
    using System.Linq;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Media;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Provides glue between PrintDocument vocabulary and the PrintEngine.
    /// </summary>
    public class PrintDocumentModel : DocumentModel<PrintDocument> {
        public PrintDocumentModel(MainModel mainModel)
            : base(null, new PrintEngine(), mainModel) { }

        public PrintDocumentModel(PrintDocument document, MainModel mainModel)
            : base(document, new PrintEngine(), mainModel) { }

        /// <summary>
        /// Clear the engine's clips, and add one per document clip, from its mark in to its mark out,
        /// placed on tape after the leader, the clips before it and their padding.
        /// </summary>
        public void AddClips() {
            var e = PlayoutEngine as PrintEngine;
            e.Clear();
            ClipDictionary.Clear();
            TimeCode tape = Document.DocumentMarkIn.Value + Document.Leader.Value.TotalFrames;
            foreach (var c in Document.Clips) {
                AddPlayoutClip(c, (s, d) => {
                    Clip clip = e.Add(c.Path, tape, d);
                    clip.MediaStart = s;
                    tape = tape + (d + Document.Padding.Value.TotalFrames);
                    return clip;
                });
            }
        }
    }

    /// <summary>
    /// Provides glue between ControlledPlayoutDocument vocabulary and the ControlledPlayoutEngine.
    /// </summary>
    public class ControlledPlayoutDocumentModel : DocumentModel<ControlledPlayoutDocument> {
        public ControlledPlayoutDocumentModel(MainModel mainModel)
            : base(null, new ControlledPlayoutEngine(), mainModel) { }

        public ControlledPlayoutDocumentModel(ControlledPlayoutDocument document, MainModel mainModel)
            : base(document, new ControlledPlayoutEngine(), mainModel) { }

        /// <summary>
        /// Clear the engine's clips, and add one per document clip, from its mark in to its mark out.
        /// </summary>
        public void AddClips() {
            var e = PlayoutEngine as ControlledPlayoutEngine;
            e.Clear();
            ClipDictionary.Clear();
            foreach (var c in Document.Clips) {
                AddPlayoutClip(c, (s, d) => e.Add(c.Path, s, d));
            }
        }
    }
}
