namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Capture engine for scheduled clips: the clips added before the capture starts are written
	/// while the incoming timecode lies within their range. It is the trigger engine's capture
	/// loop with no trigger.
	/// </summary>
	public class ScheduleEngine : TriggerEngine
	{
	}
}
