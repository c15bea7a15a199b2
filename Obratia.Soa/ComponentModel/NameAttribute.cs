using System;

namespace Obratia.Soa.ComponentModel
{
    /// <summary>
    /// Gives an enumeration member the name shown to users; BaseEnumConverter shows and parses it.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    public class NameAttribute : Attribute
    {
        private string name;

        public NameAttribute( string name )
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
