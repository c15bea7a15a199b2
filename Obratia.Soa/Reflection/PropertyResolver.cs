using System;
using System.Reflection;

namespace Obratia.Soa.Reflection
{
	public class PropertyResolver
	{
		/// <summary>
		/// Gets the value of a nested property supplied a string of property names separated by the "." character.
		/// </summary>
		/// <param name="source">The class that contains the nested properties.</param>
		/// <param name="propertyName">A fully qualified property.</param>
		/// <returns>The object requested.</returns>
		public static Object GetValue(Object source, string propertyName)
		{
			string [] propertyNames = propertyName.Split('.');
			Object sourceObject = source;
            PropertyInfo pi = null;
			
			for (int i=0; i < propertyNames.Length; i++)
			{
				string name = propertyNames[i];
                pi = GetInnerValue(sourceObject, name);				
				sourceObject = pi.GetValue(sourceObject, null);
			}
            return sourceObject;
		}

        private static PropertyInfo GetInnerValue(Object source, string name)
        {
            Type t = source.GetType();
            PropertyInfo[] propInfo = t.GetProperties();
            foreach (PropertyInfo prp in propInfo)
            {
                if (prp.Name.Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return prp;
                }
            }
            return null;
        }
    }
}
