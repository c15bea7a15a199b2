/*
 * Exposes the capture settings of an options model to the options dialog, adding only a child view
 * model for file name tokens. Every setting property reads and writes the options model passed to
 * the base constructor directly, with no value cached here. The child is built from that same
 * model, so its edits and these settings end up in one place. Validation is left entirely to the
 * child: CanSave and Error come from it, and the column indexer reports nothing.
 */
using System;
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The capture tab of the options dialog: the capture settings and, as a child, the file
    /// name tokens of new clips.
    /// </summary>
    public class CaptureOptionsViewModel : OptionsViewModel
    {
        private readonly FileNameTokensOptionsViewModel fileNameTokensOptionsViewModel;

        public CaptureOptionsViewModel(OptionsModel optionsModel)
            : base(optionsModel)
        {
            // The child gets the same options model as the base, not a copy, so token edits and
            // capture settings change the same object.
            fileNameTokensOptionsViewModel = new FileNameTokensOptionsViewModel(optionsModel);
        }

        public FileNameTokensOptionsViewModel FileNameTokensOptionsViewModel
        {
            get { return fileNameTokensOptionsViewModel; }
        }

        public string DefaultClipName
        {
            // Each property here is a plain pass-through, so a value set in the dialog is in the
            // model as soon as the setter runs.
            get { return OptionsModel.DefaultClipName; }
            set { OptionsModel.DefaultClipName = value; }
        }

        public bool AutoEjectTape
        {
            get { return OptionsModel.AutoEjectTape; }
            set { OptionsModel.AutoEjectTape = value; }
        }

        public bool IgnoreLostFrames
        {
            get { return OptionsModel.IgnoreLostFrames; }
            set { OptionsModel.IgnoreLostFrames = value; }
        }

        public bool LiteralDuration
        {
            get { return OptionsModel.LiteralDuration; }
            set { OptionsModel.LiteralDuration = value; }
        }

        public bool OnlyCaptureServoLockFrames
        {
            get { return OptionsModel.OnlyCaptureServoLockFrames; }
            set { OptionsModel.OnlyCaptureServoLockFrames = value; }
        }

        public bool AlertBitstreamErrors
        {
            get { return OptionsModel.AlertBitstreamErrors; }
            set { OptionsModel.AlertBitstreamErrors = value; }
        }

        public TimeSpan DefaultScheduleClipDuration
        {
            get { return OptionsModel.DefaultScheduleClipDuration; }
            set { OptionsModel.DefaultScheduleClipDuration = value; }
        }

        public int CaptureFrameOffset
        {
            get { return OptionsModel.CaptureFrameOffset; }
            set { OptionsModel.CaptureFrameOffset = value; }
        }

        public int HistorySize
        {
            get { return OptionsModel.HistorySize; }
            set { OptionsModel.HistorySize = value; }
        }

        public override bool CanSave
        {
            // Saving is allowed exactly when the token child allows it. The capture settings add
            // no check of their own.
            get { return fileNameTokensOptionsViewModel.CanSave; }
        }

        public override string Error
        {
            get { return fileNameTokensOptionsViewModel.Error; }
        }

        public override string this[string columnName]
        {
            // Every column reports no error, so the only message the dialog can show comes from
            // the child through Error.
            get { return string.Empty; }
        }
    }
}
