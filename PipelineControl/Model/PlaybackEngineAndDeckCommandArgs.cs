/*
 * Holds one playback engine and deck command with an optional parameter, which defaults to null;
 * Command and Parameter can only be set by the constructor.
 */
namespace Obratia.Soa.Application.Pipeline.Model
{
    public class PlaybackEngineAndDeckCommandArgs
    {
        public PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand command, object parameter = null)
        {
            Command = command;
            Parameter = parameter;
        }

        public DocumentModel.PlaybackEngineAndDeckCommand Command { get; private set; }
        public object Parameter { get; private set; }
        /// <summary>
        /// Unlike Command and Parameter, Callback can be assigned by any caller after construction.
        /// </summary>
        public Obratia.Soa.Pipeline.DeviceMessageReceived Callback { get; set; }
    }
}
