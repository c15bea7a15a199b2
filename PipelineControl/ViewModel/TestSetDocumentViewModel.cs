/*
 * Drives a test-set document. On activation it clears the capture engine and the model's clip
 * dictionary, then builds a new test set; on deactivation it stops the test. It listens to the
 * capture engine's session events from construction until Dispose.
 */
using System;

using System.Diagnostics;


using Obratia.Soa.Application.Pipeline.Model;

using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class TestSetDocumentViewModel : DocumentViewModel<TestSetDocumentModel>, IDisposable
    {
        public TestSetDocumentViewModel(TestSetDocumentModel model)
            : base(model, new ClipsViewModel(model))
        {
            OptionsModel optionsModel = MainModel.OptionsModel;
            
            Model.CaptureEngine.SessionEvent
                += new EventHandler<EngineEventArgs>(Engine_SessionEvent);
        }

        void Engine_SessionEvent(object sender, EngineEventArgs e)
        {
            ClipCloseEventArgs closeEvent = e as ClipCloseEventArgs;
            if (closeEvent == null)
            {
                // not of the right type, won't do anything with this.
                return;
            }
        }

        #region Test Specific cmds/functions

        public override void Deactivate()
        {
            Model.StopTest();
        }

        #endregion Test Specific cmds/functions

        public override void Activate()
        {
            if (!CanActivate)
            {
                return;
            }

            TriggerEngine engine = Model.CaptureEngine as TriggerEngine;
            try
            {
                // The engine and clip dictionary are cleared before CreateTestSet runs. Any
                // failure is traced and passed to the model's error event instead of propagating
                // to the caller.
                engine.Clear();

                Model.ClipDictionary.Clear();
                Model.CreateTestSet();
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, string.Format("TriggerDocumentViewModel: Activate Error: {0}", ex.Message));

                Model.FireErrorOccurred(ex);
            }
        }

        #region IDisposable Members

        public override void Dispose()
        {
            base.Dispose();

            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            Model.CaptureEngine.SessionEvent
                -= new EventHandler<EngineEventArgs>(Engine_SessionEvent);

            GC.SuppressFinalize(this);
        }

        #endregion
    }  
}
