/*
 * Fixed GUIDs that identify the four copy settings; DefaultParameters creates parameters with
 * them, and the add-in finds settings by them.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
	using System;

	static class ParameterIDs
	{
		public static readonly Guid AafCopyFilePath = new Guid("C87E30E5-7EA6-4ffc-81E6-00B19366BC31");
		public static readonly Guid MxfCopyFilePath = new Guid("E6499B74-9780-4b66-83A1-4EA24FB36FDC");
		public static readonly Guid FileAlreadyExists = new Guid("EE4D8BF9-F936-42af-9079-46A18BEDF3D4");
		public static readonly Guid AppendDateAndTimeToFile = new Guid("2EE85C98-F9FF-4b96-B21D-DFC2FD8464BE");
	}
}
