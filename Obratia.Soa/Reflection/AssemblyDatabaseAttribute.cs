/*
 * Assembly-level attribute holding one boolean flag, set through the constructor and readable or
 * writable through Database.
 */
using System;

namespace Obratia.Soa.Reflection
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyDatabaseAttribute : Attribute
	{
		private bool database;

		public AssemblyDatabaseAttribute(bool database)
		{
			this.database = database;
		}

		public bool Database
		{
			get
			{
				return database;
			}

			set
			{
				database = value;
			}
		}
	}
}
