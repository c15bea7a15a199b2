namespace Obratia.Soa.Constants
{
	public class ExecutionStateMediator 
	{
		/// <summary>
		/// Only the three Complete values count as finished; every other status, including Created
		/// and both Paused values, counts as still in process.
		/// </summary>
		public static bool ExecutionInProcess( ExecutionStatus state ) 
		{
			if ( state == ExecutionStatus.CompleteSuccess || 
				state == ExecutionStatus.CompleteIgnore ||
				state == ExecutionStatus.CompleteFailure )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Any failure wins at once; otherwise one success makes the result success, and an empty
		/// or all-ignore array gives CompleteIgnore.
		/// </summary>
		public static ExecutionStatus Mediate( ExecutionStatus[] status ) 
		{	
			ExecutionStatus overallStatus = ExecutionStatus.CompleteIgnore;
			for ( int i = 0; i < status.Length; i++ ) 
			{
				if ( status[i] == ExecutionStatus.CompleteFailure )
				{
					// If there is even one FAILURE return FAILURE
					return ExecutionStatus.CompleteFailure;			
				}
				else 
				{
					/* 
					If there isn't any failure and SUCCESS was seen return
					 SUCCESS if there was a SUCCESS - note this means if there
					 was a success and then an IGNORE, we'll say Success
					*/
					if ( status[i] == ExecutionStatus.CompleteSuccess ) 
					{
						overallStatus = ExecutionStatus.CompleteSuccess;
					}
				}
			}
						
			return overallStatus;
		}
	}
}
