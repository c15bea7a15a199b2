using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Encapsulates control station commands for a ControlledPlayoutEngine. The ControlledPlayoutEngine 
    /// calls this object to proxy control commands from an external control station. 
    /// </summary>
    public class ControlStationCommand
    {
        private double? speed;
        private double? positionOffset;
        private Clip clip;
        private TimeCode timeCode;
        private bool isPreroll;

        /// <summary>
        /// Initializes a new instance of the ControlStationCommand class.
        /// </summary>
        /// <param name="speed">Value, in playout speeds, to set the engine speed to. If null the speed is left unchanged.</param>
        /// <param name="positionOffset">Value to increment the position of the engines time. If null the position is left unchanged.</param>
        /// <param name="clip">The clip to jump to. If null the jump is left unchanged.</param>
        /// <param name="timeCode">The time in the clip to jump to.</param>
        /// <param name="isPreroll">If true the jump is performed in preroll.</param>
        public ControlStationCommand(double? speed, double? positionOffset, Clip clip, TimeCode timeCode, bool isPreroll)
        {
            this.speed = speed;
            this.positionOffset = positionOffset;
            this.clip = clip;
            this.timeCode = timeCode;
            this.isPreroll = isPreroll;
        }

        /// <summary>
        /// Initializes a new instance of the ControlStationCommand class.
        /// </summary>
        /// <param name="speed">Value, in playout speeds, to set the engine speed to. If null the speed is left unchanged.</param>
        /// <param name="positionOffset">Value to increment the position of the engines time. If null the position is left unchanged.</param>
        /// <param name="clip">The clip to jump to. If null the jump is left unchanged.</param>
        /// <param name="timeCode">The time in the clip to jump to.</param>
        public ControlStationCommand(double? speed, double? positionOffset, Clip clip, TimeCode timeCode)
        {
            this.speed = speed;
            this.positionOffset = positionOffset;
            this.clip = clip;
            this.timeCode = timeCode;
            this.isPreroll = false;
        }

        /// <summary>
        /// Gets the value, in playout speeds, to set the engine speed to. If null the speed is left unchanged.
        /// </summary>
        public double? Speed
        {
            get { return this.speed; }
        }

        /// <summary>
        /// Gets the value to increment the position of the engines time. If null the position is left unchanged.
        /// </summary>
        public double? PositionOffset
        {
            get { return this.positionOffset; }
        }

        /// <summary>
        /// Gets the clip to jump to. If null the jump is left unchanged.
        /// </summary>
        public Clip Clip
        {
            get { return this.clip; }
        }

        /// <summary>
        /// Gets the time in the clip to jump to.
        /// </summary>
        public TimeCode TimeCode
        {
            get { return this.timeCode; }
        }

        /// <summary>
        /// Gets a value indicating whether the jump is performed in preroll.
        /// </summary>
        public bool IsPreroll
        {
            get { return this.isPreroll; }
        }
    }

    /// <summary>
    /// Base class for control stations. To create a new control station create a class that is derived from this 
    /// class and override the ControlStation.StartService, ControlStation.StopService and ControlStation.Service methods 
    /// and the base class ControlStation.Jog, ControlStation.Shuttle and ControlStation.Jump methods.
    /// </summary>
    /// <remarks>
    /// The ControlStation.Service routine should translate control commands from whatever device the control station emulates to execute the 
    /// base class ControlStation.Jog, ControlStation.Shuttle or ControlStation.Jump in response to stimulus from the emulated device.
    /// </remarks>
    public abstract class ControlStation
    {
        private ControlledPlayoutEngine engine;
        private ControlStationCommand pendingCommand;

        /// <summary>
        /// Initializes a new instance of the ControlStation class. Creates a control station attached 
        /// to the controlled player engine.
        /// </summary>
        /// <param name="engine">Control station will control this controlled player engine.</param>
        public ControlStation(ControlledPlayoutEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Gets the ControlledPlayoutEngine this control station is attached to.
        /// </summary>
        public ControlledPlayoutEngine Engine
        {
            get { return this.engine; }
        }

        /// <summary>
        /// Requests a control command to jog the engine by the number of frames given.
        /// </summary>
        /// <param name="offset">Number of frames to advance.</param>
        public virtual void Jog(double offset)
        {
            this.pendingCommand = new ControlStationCommand(0, offset, null, null);
        }

        /// <summary>
        /// Requests a control command to set the play speed to the given value.
        /// </summary>
        /// <param name="shuttleSpeed">Speed to play. 1 is normal speed.</param>
        public virtual void Shuttle(double shuttleSpeed)
        {
            this.pendingCommand = new ControlStationCommand(shuttleSpeed, null, null, null);
        }

        /// <summary>
        /// Requests a control command to jump the engine position to the time and clip given.
        /// </summary>
        /// <param name="clip">The clip to jump to or null to indicate the playlist.</param>
        /// <param name="time">The time position to jump to in the clip or playlist.</param>
        /// <param name="isPreroll">Indicates whether this is a preroll jump only.</param>
        public virtual void Jump(Clip clip, TimeCodeTime time, bool isPreroll)
        {
            TimeCode t = this.Engine.Time.Clone();
            t.FromTime(time);
            this.Jump(clip, t, isPreroll);
        }

        /// <summary>
        /// Requests a control command to jump the engine position to the time and clip given.
        /// </summary>
        /// <param name="clip">The clip to jump to or null to indicate the playlist.</param>
        /// <param name="timeCode">The time position to jump to in the clip or playlist.</param>
        /// <param name="isPreroll">Indicates whether this is a preroll only.</param>
        public virtual void Jump(Clip clip, TimeCode timeCode, bool isPreroll)
        {
            this.pendingCommand = new ControlStationCommand(0, null, clip, timeCode, isPreroll);
        }

        /// <summary>
        /// Requests any event to cause the control station to start.
        /// </summary>
        public abstract void StartService();

        /// <summary>
        /// Requests any event to cause the control station to stop.
        /// </summary>
        public abstract void StopService();

        /// <summary>
        /// Requests the control station to service the RTP Frame given. If the frame does not have prefixed in the 
        /// frame Data property backets with the value 0 then the frame is not for the control station.
        /// </summary>
        /// <param name="frame">The RTP frame with a frame.Data property containing a proposed device message encapsulated in a byte[].</param>
        /// <remarks>
        /// Service returns a command to the engine that should be processed by the engine if it does
        /// recongnize the frame for one of its devices. The engine will determine how to process this 
        /// command.
        /// </remarks>
        /// <returns>The next command to engine or null if there is no next command.</returns>
        public virtual ControlStationCommand Service(RtpFrame frame)
        {
            ControlStationCommand command = this.pendingCommand;
            if (command != null)
            {
                this.pendingCommand = null;
            }

            return command;
        }

        /// <summary>
        /// Adds a clip to the engines list of clips.
        /// </summary>
        /// <param name="name">Shortname for the clip for reporting to GUI.</param>
        /// <param name="path">Path, including extender, to the file the clip references.</param>
        /// <param name="start">Timecode of the clips first frame.</param>
        /// <param name="duration">The clip length in frames.</param>
        /// <returns>A new instance of the Clip class with properties assigned as given in this method call.</returns>
        /// <remarks>
        /// This method limits clip length to a maximum of 12 hours, meeting the hard limit for the engines TimeCode clock.
        /// </remarks>
        protected Clip AddClip(string name, string path, TimeCode start, int duration)
        {
            if (duration > start.Midnight / 2)
            {
                duration = start.Midnight / 2;
            }

            Clip clip = new Clip(this.engine, start, duration);
            clip.Name = name;
            clip.Path = path;
            this.engine.Add(clip);
            return clip;
        }

        /// <summary>
        /// Removes a clip from the engines list of clips. 
        /// </summary>
        /// <param name="clip">The clip to remove from the controlled player.</param>
        protected void RemoveClip(Clip clip)
        {
            this.engine.Remove(clip);
        }
    }
}
