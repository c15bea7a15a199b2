using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;

using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Reflection
{
	/// <summary>
	/// LicenseResolver resolves any Action to aggregate a list of referenced Features.  This requires the action passed be
	/// of type Action and would ideally come from a populated ActionCollection object.  The returned list is a turn-key
	/// list of Features with their corresponding Identifier and Restriction property set. The rest of the properties are defaulted.  
	/// </summary>
	/// <remarks>
	/// Example of Usage:
    /// <code>
    /// <![CDATA[
	///		ActionCollection ac;
	///		LicenseResolver lr = new LicenseResolver();
	/// 
	///		List<Feature> featureList =  lr.ResolveLicense(ac);
	/// ]]>
	/// </code>
	/// </remarks>

	public class LicenseResolver 
	{
		private List<Feature> featureList;
		
	  	static System.Type LicensableCriteria = typeof(ILicensable);
		static System.Type ListInterfaceCriteria = typeof(System.Collections.IList);

		public LicenseResolver()
		{
			featureList = new List<Feature>();
		}

		/// <summary>
		/// Primary routine that inspects a complete Action referenced by ActionType and resolves the license.
		/// </summary>
		/// <param name="actionToResolve">Action instance to derive licensing information by.  May not be null.</param>
		/// <param name="actionType">Type of Action instance.  May not be null.</param>
		/// <returns>Returns List of Feature instances specifying identifier, name, and restriction properties set.</returns>

		public List<Feature> ResolveLicense( Vocabulary.Action actionToResolve, Type actionType )
		{
			lock(this)
			{
				featureList.Clear();
		
				InnerResolve( actionToResolve, actionType);
				if(LicensableCriteria.IsAssignableFrom( actionType ))
				{
					ProcessObject(actionToResolve);
				}

				return(featureList);
			}
		}


		private void InnerResolve(Object target, Type targetType)
		{
			if( target == null )
			{
				return; 
			}

			PropertyInfo[] properties = targetType.GetProperties(BindingFlags.Public | BindingFlags.Instance );
			
			if(properties.Length > 0 )
			{
				EnumerateProperties(target, properties);
			}
		}


		private bool CheckSupportedAttributes(PropertyInfo propertyInfo)
		{
			Object[] attributes = null;
			
			// Must check Selection Accessor first.
			attributes = propertyInfo.GetCustomAttributes(typeof(SoaSelectionAccessorAttribute), true);
			if( attributes.Length > 0 ) { return(true); }

			attributes = propertyInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute), true); 
			if( attributes.Length > 0 ) { return(false); }

			attributes = propertyInfo.GetCustomAttributes(typeof(SoaExclusiveCollectionAttribute), true); 
			if( attributes.Length > 0 ) { return(false); }

			attributes = propertyInfo.GetCustomAttributes(typeof(XmlElementAttribute), true); 
			if( attributes.Length > 0 ) { return(true); }

			attributes = propertyInfo.GetCustomAttributes(typeof(XmlAttributeAttribute), true); 
			if( attributes.Length > 0 ) { return(true); }

			return(false);
		}
		
		private void ProcessObject(Object theObject)
		{
			
			ILicensable license = theObject as ILicensable;
			Feature feature = null;

			if( license != null )
			{
				feature = license.Feature;
				
				if( feature != (Unique)null ) 
				{
					featureList.Add(feature);
					System.Diagnostics.Trace.WriteLineIf(Namespace.TraceInfo, "Feature Discovered:  ID = " + feature.Identifier.ToString() + " Name = " + feature.Name + " restriction = " + feature.Restriction.ToString());
				} 
			}
		}
		
		private bool ContainsValidChildren( Type targetType )
		{
			PropertyInfo[] props = targetType.GetProperties(BindingFlags.Public | BindingFlags.Instance );
			
			if(props.Length > 0)
			{
			    return(true);
			}

			return(false);	
		}

		private void EnumerateProperties(Object target, PropertyInfo[] properties )
		{
			foreach(PropertyInfo propInfo in properties)
			{				
				if(CheckSupportedAttributes(propInfo))
				{
					// Check whether this is a Licensable property.
					if(LicensableCriteria.IsAssignableFrom(propInfo.PropertyType))
					{
						Object licensableObj = null;
						licensableObj = propInfo.GetValue( target, null );
						ProcessObject(licensableObj);
					}
					// Inspect if this property has collectible types but only traverse into those that
					// have sub types worth inspecting.  i.e. Int32, Boolean, etc... are not worth
					// inspecting, they probably won't be containing anything.
					if( ContainsValidChildren( propInfo.PropertyType ) )
					{
						// Collection type?
						if( ListInterfaceCriteria.IsAssignableFrom(propInfo.PropertyType) )
						{
							// Get this instance's collection
							System.Collections.IList tempList;
							tempList = propInfo.GetValue( target, null ) as System.Collections.IList;

							if( tempList != null )
							{
								for(int index = 0; index < tempList.Count; index++)
								{
									Object tempObj = tempList[index];

									if( LicensableCriteria.IsAssignableFrom(tempObj.GetType() ) )
									{
										ProcessObject(tempObj);
									}	
										// Recursive call
									InnerResolve(tempObj, tempObj.GetType());
								}
							}
						}
						else
						{
							InnerResolve(propInfo.GetValue( target, null), propInfo.PropertyType);
						}				
					}
				}
			}
		}

	}
}
