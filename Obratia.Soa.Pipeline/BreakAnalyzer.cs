/*
 * Detects breaks in the frame timecode sequence; on a break, it ends writing of every opened clip
 * at the new timecode and resets it.
 */
namespace Obratia.Soa.Pipeline
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	using Obratia.Soa.Media;
	using Obratia.Soa.Net;

	#endregion

	public class BreakAnalyzer : Analyzer
	{
		#region Constructors (1) 

		public BreakAnalyzer(LogEngine engine)
			: base(engine)
		{
		}

		#endregion Constructors 

		#region Properties (1) 

	    public int FrameDiscontinuityThreshold
	    {
	        get { return frameDiscontinuityThreshold; }
	        set { frameDiscontinuityThreshold = value; }
	    }

	    #endregion Properties 

		#region Methods (1) 

		// Public Methods (1) 

		public override void Service(RtpFrame frame, IEnumerable<Clip> clips)
		{
			TimeCode current = frame.TimeCode;
			if (this.time == null)
			{
				this.time = current;
			}

		    // Takes the smaller of the two directed differences, so the check does not depend on
		    // which way the timecode moved.
		    int timeDelta = Math.Min((this.time - current).TotalFrames, (current - this.time).TotalFrames);
            // A small step to a different timecode just advances the stored one; anything else, an
            // equal timecode included, counts as a break.
            if (timeDelta <= this.frameDiscontinuityThreshold && current != this.time)
            {
                this.time = current;
                return;
            }

			Trace.Write(this.time.ToString() + "-" + current.ToString());
			this.time = current;

			foreach (Clip clip in clips)
			{
				if (clip.State == ClipState.Opened)
				{
                    // Ending the write under the engine lock serializes it with other users of
                    // that engine.
                    lock (this.engine)
                    {
                        clip.EndWriting(current);
                    }
					if (clip.Name == null)
					{
						clip.Path = null;
					}

					clip.Reset();
				}
			}
		}
		#endregion Methods 

		#region Fields (5) 

		private string name;
		private int duration;
		private TimeCode time;
        private bool lastServoLock;
        /// <summary>
        /// The default of 1 lets consecutive frames pass without a break.
        /// </summary>
        private int frameDiscontinuityThreshold = 1;
		#endregion Fields 
	}
}
