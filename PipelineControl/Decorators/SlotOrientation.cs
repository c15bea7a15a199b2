using System;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
	/// <summary>
	/// OK, so here we just store orientation.  This would be useful for us to 
	/// figure out what's going on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SlotOrientation : Attribute
	{
		public SlotOrientation(Orientation orientation)
		{
			Orientation = orientation;
		}

		public Orientation Orientation { get; private set; }
	}
}
