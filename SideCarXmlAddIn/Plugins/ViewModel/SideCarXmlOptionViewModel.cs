/*
 * Immutable pairing of an option value with the text shown for it. Only code in this assembly can
 * create one, because the constructor is internal.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    public class SideCarXmlOptionViewModel<T>
    {
        private T value;
        private String friendlyName;

        internal SideCarXmlOptionViewModel( T value, String friendlyName )
        {
            this.value = value;
            this.friendlyName = friendlyName;
        }

        public T Value
        {
            get { return value; }
        }

        public String FriendlyName
        {
            get { return friendlyName; }
        }
    }
}
