/*
 * Binds condition values into an Action object graph by reflection, or lists the condition guids
 * that graph refers to. Both paths go from an entry method through InnerResolve to
 * EnumerateProperties. EnumerateProperties visits only public instance properties that carry
 * XmlElement or XmlAttribute and not XmlIgnore, and it recurses into nested objects and IList
 * items. Properties whose type implements IBindableValue go to a ProcessObject overload, which
 * either sets the value from the Context or returns the guid. Binding failures are recorded in the
 * static ResolveSuccessful flag, which Resolve resets and reads under a lock; guid extraction uses
 * neither.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using Obratia.Soa.Vocabulary;
using System.Xml.Serialization;

namespace Obratia.Soa.Reflection
{
	public static class Resolver
	{
		#region Members
		private static Type ListInterfaceCriteria = typeof(System.Collections.IList);
		private static Type BindableValueCriteria = typeof(Obratia.Soa.Vocabulary.IBindableValue);
		/// <summary>
		/// Shared by every call. ProcessObject only ever sets it to false, so it must be reset to
		/// true before a walk and read right after it.
		/// </summary>
		private static bool ResolveSuccessful = true;
        /// <summary>
        /// Serializes Resolve calls so that two walks do not reset or read ResolveSuccessful over
        /// each other.
        /// </summary>
        private static object syncObj = new object();
        /// <summary>
        /// Only error-level messages are written through this switch, so its level must be Error or
        /// higher for binding failures to appear in the trace.
        /// </summary>
        private static TraceSwitch TraceResolve = new TraceSwitch("TraceResolve", "Condition resolution trace switch");
		#endregion

        /// <summary>
        /// Returns an empty array for a null target. Guids come out in the order that properties
        /// and list items are visited, and a guid referenced twice appears twice.
        /// </summary>
        public static Guid [] ExtractConditionGuids(Vocabulary.Action target, Type targetType)
        {
            List<Guid> guidList = new List<Guid>();
            
            // The same list is passed down the whole recursion, so every level appends to one
            // collection.
            InnerResolve(target, targetType, ref guidList);

            return guidList.ToArray();
        }

        /// <summary>
        /// Changes target in place and returns the same instance. resolveSuccessful comes back
        /// false if any condition was missing from the context or could not be bound, yet the walk
        /// still goes over the rest of the graph.
        /// </summary>
        public static Vocabulary.Action Resolve(Vocabulary.Action target, Type targetType, Context context, ref bool resolveSuccessful)
        {
            lock (syncObj)
            {
                // Reset first because the flag still holds the result of the previous call.
                Resolver.ResolveSuccessful = true;

                Resolver.InnerResolve(target, targetType, context);

                // Copied out before the lock is released, since another Resolve would reset it.
                resolveSuccessful = Resolver.ResolveSuccessful;
            }
			return target;
		}

        /// <summary>
        /// A null target ends this branch quietly and does not count as a failure.
        /// </summary>
        private static void InnerResolve(object target, Type targetType, Context context)
        {
            if (target == null)
            {
                return;
            }
            // Properties come from the type passed in, not from target.GetType(), so a nested
            // value is inspected as its declared property type and members that only a subclass
            // adds are not visited.
            PropertyInfo[] properties =	targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            if (properties.Length > 0)
            {
                EnumerateProperties(target, properties, context);
            }
        }

        private static void InnerResolve(object target, Type targetType, ref List<Guid> guidList)
        {
            if (target == null)
            {
                return;
            }
            PropertyInfo[] properties = targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            if (properties.Length > 0)
            {
                EnumerateProperties(target, properties, ref guidList);
            }

        }

		/// <summary>
		/// Acts only when theObject is an IBindableValue whose Condition is set; anything else is
		/// left untouched and does not change the success flag.
		/// </summary>
		private static void ProcessObject(PropertyInfo prp, object target, object theObject, object [] indexArgs, Context context)
		{
			IBindableValue prpValue =  theObject as IBindableValue;
			if ( prpValue != null && prpValue.Condition != null ) 
			{
				// get condition from context
				Condition condition = context.Conditions[prpValue.Condition.Value];
				// A null lookup result means the context does not hold the referenced condition,
				// which marks the whole resolve as failed.
				if ( condition != null )
				{
					try 
					{
						// The condition's DefaultValue is used only when its Value is null.
						if ( condition.Value == null )
						{
							(theObject as Value).SetValue(condition.DefaultValue);
						}
						else
						{
							(theObject as Value).SetValue(condition.Value);
						}
						// Writes the updated object back through the setter. For a list item, prp
						// is IList.Item, target is the list and indexArgs holds the item position,
						// so this assigns list[i].
						prp.SetValue(target, theObject, indexArgs);
					}
					catch(Exception ex)
					{
                        // Any exception from setting or writing back is caught here, so one bad
                        // binding only clears the flag and the walk goes on with the next
                        // property.
                        Console.WriteLine("Exception = " + ex.Message);
						Trace.WriteLineIf(TraceResolve.TraceError, "Unable to bind condition:  " + condition.Identifier.ToString() + " to object:  " + theObject.ToString());
                        ResolveSuccessful = false;
					}
				}
				else
				{
					ResolveSuccessful = false;
					Trace.WriteLineIf(TraceResolve.TraceError, "Condition:  " + prpValue.Condition.Value.ToString() + " is not present in the supplied context; resultion failed.");
				}
			}
		}

        /// <summary>
        /// Returns Guid.Empty when theObject is not an IBindableValue or has no condition; callers
        /// skip Guid.Empty, so such values add nothing to the list.
        /// </summary>
        private static Guid ProcessObject(object theObject)
        {
            IBindableValue prpValue = theObject as IBindableValue;
            Guid guid = Guid.Empty;
            if (prpValue != null && prpValue.Condition != null)
            {
                guid = prpValue.Condition.Value;
            }

            return guid;
        }

		/// <summary>
		/// A type with no public instance properties is treated as a leaf and never walked into.
		/// </summary>
		private static bool ContainsValidChildren(Type targetType)
		{
			PropertyInfo[] properties = targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			if ( properties.Length > 0 )
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// We need to make sure users have specified the proper attributes
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        private static bool CheckSupportedAttributes(PropertyInfo propertyInfo)
        {
            // Order matters: XmlIgnore is checked first, so it excludes a property even when
            // XmlElement or XmlAttribute is also present. A property with none of the three is
            // skipped, and attributes are looked up with inherit set to true.
            Object[] xmlAttr = null;
            // Check for supported xml only!!
            xmlAttr = propertyInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute),true);
            if (xmlAttr.Length > 0)
                return false;
            xmlAttr = propertyInfo.GetCustomAttributes(typeof(XmlElementAttribute), true);
            if (xmlAttr.Length > 0)
                return true;
            xmlAttr = propertyInfo.GetCustomAttributes(typeof(XmlAttributeAttribute), true);
            if (xmlAttr.Length > 0)
                return true;
            
                return false;
        }

        private static void EnumerateProperties(Object target, PropertyInfo[] properties, Context context)
		{
			foreach (PropertyInfo propertyInfo in properties)
			{
                if (CheckSupportedAttributes(propertyInfo))
                {
                    // determine if the property is a BindableValue
                    // IF it is a supported type and does not have a setter, we cannot resolve it
                    // the user should have made this type as "XmlIgnore"
                    if (BindableValueCriteria.IsAssignableFrom(propertyInfo.PropertyType))
                    {
                        // we need to make sure the setter exists
                        MethodInfo method = propertyInfo.GetSetMethod();
                        // GetSetMethod without arguments finds only a public setter, so a bindable
                        // property with a private setter or no setter is skipped silently.
                        if (method != null)
                        {
                            Object value = null;
                            // A property named item, in any case, is taken to be an indexer and
                            // read with an index; every other bindable property is read without
                            // one.
                            if (!propertyInfo.Name.Equals("item", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // get the object itself
                                value = propertyInfo.GetValue(target, null);
                                ProcessObject(propertyInfo, target, value, null, context);
                            }
                            else
                            {
                                // This should be the indexed property!!!
                                object[] indexArgs = { 0 };
                                bool processing = true;
                                // The item count is unknown, so indexes 0, 1, 2 and so on are
                                // tried until a call throws. For an indexer over three items that
                                // throws when out of range, reads at 0, 1 and 2 succeed and the
                                // read at 3 ends the loop.
                                while (processing)
                                {
                                    try
                                    {
                                        value = propertyInfo.GetValue(target, indexArgs);
                                        ProcessObject(propertyInfo, target, value, indexArgs, context);
                                    }
                                    catch (Exception)
                                    {
                                        // ProcessObject catches its own binding errors, so the
                                        // exception that ends the loop normally comes from the
                                        // GetValue read.
                                        processing = false;
                                    }
                                    indexArgs[0] = (((int)indexArgs[0]) + 1);
                                }

                            }
                        }
                    }
                    else
                    {
                        // is this a potential object
                        if (ContainsValidChildren(propertyInfo.PropertyType))
                        {
                            // if it is a IList, handle the indexed properties, otherwise just call
                            // into the function directly.
                            if (ListInterfaceCriteria.IsAssignableFrom(propertyInfo.PropertyType))
                            {
                                // Ok fine try to cast as an IList
                                IList list = propertyInfo.GetValue(target, null) as IList;
                                // A null list property is skipped, and an empty list runs the loop
                                // zero times.
                                if (list != null)
                                {
                                    object[] indexArgs = { 0 };
                                    // This should be the indexed property!!!
                                    PropertyInfo itemProp = typeof(IList).GetProperty("Item");
                                    // how many items are in the array
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        object theObject = list[i];
                                        // is object an IBindableValue
                                        if (BindableValueCriteria.IsAssignableFrom(theObject.GetType()))
                                        {
                                            // we want to use the itemProp not the actual prop.
                                            indexArgs[0] = i;
                                            // Bindable items are written back through IList.Item
                                            // on the list itself rather than through the declaring
                                            // property.
                                            ProcessObject(itemProp, list, theObject, indexArgs, context);
                                            indexArgs[0] = (((int)indexArgs[0]) + 1);
                                        }
                                        else
                                        {
                                            // Other items are walked by their runtime type, while
                                            // plain nested properties use their declared type.
                                            InnerResolve(theObject, theObject.GetType(), context);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                InnerResolve(propertyInfo.GetValue(target, null), propertyInfo.PropertyType, context);
                            }
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Same traversal and filters as the binding overload, but it only reads: each bindable
        /// value yields its condition guid, and nothing is set or flagged.
        /// </summary>
        private static void EnumerateProperties(Object target, PropertyInfo[] properties, ref List<Guid> guidList)
        {
            foreach (PropertyInfo propertyInfo in properties)
            {
                if (CheckSupportedAttributes(propertyInfo))
                {
                    // determine if the property is a BindableValue
                    // IF it is a supported type and does not have a setter, we cannot resolve it
                    // the user should have made this type as "XmlIgnore"
                    if (BindableValueCriteria.IsAssignableFrom(propertyInfo.PropertyType))
                    {
                        // we need to make sure the setter exists
                        MethodInfo method = propertyInfo.GetSetMethod();
                        // As in binding, a bindable property without a public setter contributes
                        // no guid even if it refers to a condition.
                        if (method != null)
                        {
                            Object value = null;
                            if (!propertyInfo.Name.Equals("item", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // get the object itself
                                value = propertyInfo.GetValue(target, null);
                                Guid guid = ProcessObject(value);
                                if (!guid.Equals(Guid.Empty))
                                {
                                    guidList.Add(guid);
                                }
                            }
                            else
                            {
                                // This should be the indexed property!!!
                                object[] indexArgs = { 0 };
                                bool processing = true;
                                // Probes indexes from 0 until a read throws, the same way as the
                                // binding walk.
                                while (processing)
                                {
                                    try
                                    {
                                        value = propertyInfo.GetValue(target, indexArgs);
                                        Guid guid = ProcessObject(value);
                                        if (!guid.Equals(Guid.Empty))
                                        {
                                            guidList.Add(guid);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        processing = false;
                                    }
                                    indexArgs[0] = (((int)indexArgs[0]) + 1);
                                }

                            }
                        }
                    }
                    else
                    {
                        // is this a potential object
                        if (ContainsValidChildren(propertyInfo.PropertyType))
                        {
                            // if it is a IList, handle the indexed properties, otherwise just call
                            // into the function directly.
                            if (ListInterfaceCriteria.IsAssignableFrom(propertyInfo.PropertyType))
                            {
                                // Ok fine try to cast as an IList
                                IList list = propertyInfo.GetValue(target, null) as IList;
                                if (list != null)
                                {
                                    object[] indexArgs = { 0 };
                                    // This should be the indexed property!!!
                                    PropertyInfo itemProp = typeof(IList).GetProperty("Item");
                                    // how many items are in the array
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        object theObject = list[i];
                                        // is object an IBindableValue
                                        if (BindableValueCriteria.IsAssignableFrom(theObject.GetType()))
                                        {
                                            Guid guid = ProcessObject(theObject);
                                            if (!guid.Equals(Guid.Empty))
                                            {
                                                guidList.Add(guid);
                                            }
                                            
                                            indexArgs[0] = (((int)indexArgs[0]) + 1);
                                        }
                                        else
                                        {
                                            InnerResolve(theObject, theObject.GetType(), ref guidList);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                InnerResolve(propertyInfo.GetValue(target, null), propertyInfo.PropertyType, ref guidList);
                            }
                        }
                    }
                }
            }
        }
	}
} 
