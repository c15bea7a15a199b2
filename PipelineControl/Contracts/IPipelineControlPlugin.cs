/*
 * Defines the contract that pipeline add-ins implement so they can be found and driven through
 * MEF: identity, a version check, event delivery, metadata, an icon and a settings editor. Two
 * enums alongside it list pipeline event kinds and event parameter keys.
 */
namespace Obratia.Soa.Application.Pipeline.Contracts
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel.Composition;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Application.Pipeline.Vocabulary;

    /// <summary>
    /// The MEF contract: each add-in exports itself as [Export(typeof(IPipelineControlPlugin))].
    /// </summary>
    public interface IPipelineControlPlugin : IDisposable
    {
        /// <summary>
        /// Because the interface inherits IDisposable, every implementer must also provide Dispose
        /// alongside these identity members.
        /// </summary>
        string Name { get; }
        Version Version { get; }
        Guid ID { get; }
        bool CanExecute(Version pipelineVersion);
        void PublishEvent(EngineEventArgs args);
        System.Collections.Generic.List<Obratia.Soa.Vocabulary.Label> CustomMetadata { get; }
        Brush SmallIcon { get; }
        /// <summary>
        /// Takes a Publish object, the same type as the Settings property, and returns a WPF
        /// element for editing it.
        /// </summary>
        FrameworkElement GetSettingsEditor(Vocabulary.Publish settings);
        Obratia.Soa.Application.Pipeline.Vocabulary.Publish Settings { get; set; }
    }

    public enum PipelineEvent
    {
        CaptureBegan,
        CaptureCompleted,
        CaptureError,
        PlayOutBegan,
        PlayOutCompleted,
        PlayOutError,
        WriteBegin,
        WriteEnd,
        WriteError,
        WriteProgress
    }

    public enum PipelineEventParameterKeys
    {
        FilePath,
        Metadata,
        StartTimeCode,
        EndTimeCode,
        FrameCount,
        Duration,
        IsNTSC,
        FramesPerSecond,
        AudioTrackCount,
        PipelineName,
        FileFormat
    }
}
