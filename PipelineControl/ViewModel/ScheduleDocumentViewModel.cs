/*
 * Defines the view model for a schedule document, built on the shared document view model with a
 * clip-list view model over the same model. Activating it records whether preview was running,
 * initializes the model's engine and loads the clips. It opens a dialog if any clips without
 * unique tokenized titles share a title, then starts capture. Any exception in these steps is
 * traced and reported through the model instead of being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Pipeline;


namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class ScheduleDocumentViewModel : DocumentViewModel<ScheduleDocumentModel>
    {
        /// <summary>
        /// Treats clips as equal when their titles match, so set operations collapse clips that
        /// share a title.
        /// </summary>
        private class ClipTitleEqualityComparer : IEqualityComparer<ClipBase>
        {
            #region IEqualityComparer<ClipBase> Members

            public bool Equals(ClipBase c1, ClipBase c2)
            {
                var rval = c1.Title == c2.Title;
                return rval;
            }

            /// <summary>
            /// Hashes the title so that clips that Equals treats as equal always share a hash code.
            /// </summary>
            public int GetHashCode(ClipBase clip)
            {
                return (clip.Title.GetHashCode());
            }

            #endregion
        }

        public ScheduleDocumentViewModel(ScheduleDocumentModel model)
            : base(model, new ScheduleClipsViewModel(model))
        {
        }

        public override void Activate()
        {
            if (CanActivate == false) return;

            // We can't just look at State==IDLE because the active "document" could be 
            // playing out. We need to know explicitly that we were previewing just before
            // the user activated another document tab.
            wasPreviewingWhenActivated = (Model.EngineOperation == EngineOperation.Preview
                                                && Model.EngineState != EngineState.Idle);

            var engine = Model.CaptureEngine as ScheduleEngine;
            try
            {
                // Initialization runs after the preview flag is captured, so the flag describes
                // the engine as it was before activation.
                Model.InitializeEngine();
                Model.AddClips();

                // Run through a check to see if any of the titles are identical
                var nonUniqueTokenClips = from c in Model.Document.Clips where c.TokenizedTitle == null || c.TokenizedTitle.HasUniqueTokens == false select c;
                // Intersecting the set with itself under the title comparer yields one clip per
                // distinct title; for titles A, A and B that gives 2 against a count of 3, so the
                // dialog is shown.
                var ct = nonUniqueTokenClips.Intersect(nonUniqueTokenClips,new ClipTitleEqualityComparer()).Count();
                if (ct != nonUniqueTokenClips.Count())
                {
                    // The dialog does not stop activation; capture still starts afterward.
                    FireDisplayDialog(null);
                   
                }

                engine.StartCapture();
            }
            catch (Exception e)
            {
                // The error is traced only when PipelineControl.TraceError is on, then passed to
                // the model; it is not rethrown.
                Trace.WriteLineIf(PipelineControl.TraceError, String.Format("ScheduleDocumentViewModel: Activate Error: {0}", e.Message));
                Model.FireErrorOccurred(e);
            }
        }
    }
}
