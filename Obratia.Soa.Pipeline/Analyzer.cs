/*
 * Defines the base for analyzers that each receive an RTP frame with a set of clips, and share the
 * log engine given at construction.
 */
namespace Obratia.Soa.Pipeline
{
	#region Using Directives

	using System.Collections.Generic;

	using Obratia.Soa.Net;

	#endregion

	public abstract class Analyzer
	{
		#region Constructors (1) 

		public Analyzer(LogEngine engine)
		{
            // Subclasses lock on this engine object while changing clips.
            this.engine = engine;
		}

		#endregion Constructors 

		#region Methods (1) 

		// Public Methods (1) 

		public abstract void Service(RtpFrame frame, IEnumerable<Clip> clips);

		#endregion Methods 

		#region Fields (1) 

		// Protected Fields (1) 

        protected LogEngine engine;

		#endregion Fields 
	}
}
