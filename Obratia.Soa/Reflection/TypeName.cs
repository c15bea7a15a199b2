using System;
using System.Reflection;

namespace Obratia.Soa.Reflection
{
    /// <summary>
    /// Utility class to represent an assembly qualified type name.
    /// </summary>
    public class TypeName
    {
        string full;
        AssemblyName assembly;

        /// <summary>
        /// Constructs a new assembly qualified type name from the name.
        /// </summary>
        /// <param name="name">Name of the type.</param>
        public TypeName(string name)
        {
            SetAssemblyQualifiedName(name);
        }

        /// <summary>
        /// Constructs a new assembly qualified type name from a system type.
        /// </summary>
        /// <param name="type">An instance of a type.</param>
        public TypeName(Type type)
        {
            SetAssemblyQualifiedName(type.AssemblyQualifiedName);
        }

        ///<summary>
        ///Fully qualified name of the type namespace.name, name.
        ///</summary>
        public string FullName 
        {
            get { return full; }
        }

        ///<summary>
        ///The AssemblyName member of type that includes the assembly and version of the type
        ///</summary>
        public AssemblyName AssemblyName
        {
            get { return assembly; }
        }

        ///<summary>
        ///Version of the assembly.
        ///</summary>
        public Version Version 
        {
            get { return assembly == null ? new Version(0, 0, 0, 0) : assembly.Version; }
        }

        ///<summary>
        ///String version of the assembly version.  For assemblies with no assembly name the version is 0.0.0.0.
        ///</summary>
        public string VersionString
        {
            get { return Version.ToString(); }
        }

        /// <summary>
        /// Name of the type.
        /// </summary>
		public string Name 
		{
			get
			{
				string [] split = full.Split('.');
				return split[split.Length-1];
			}
		}

        /// <summary>
        /// Concatenation of the full name and assembly name.
        /// </summary>
        public string AssemblyQualifiedName 
        {
            get
            {
                if ( full == null ) return null;
                if ( assembly == null ) return full;
                return full + ", " + assembly.FullName;
            }
        }

        /// <summary>
        /// Sets the type by processing the name into a fully qualified name type and a assembly
        /// name it partially valid if not assembly name is specified.
        /// </summary>
        /// <param name="name"></param>
        protected void SetAssemblyQualifiedName(string name)
        {
            int comma = -1, depth = 0;
            for (int i = 0; i < name.Length && comma < 0; i++)
            {
                if (name[i] == '[') depth++;
                else if (name[i] == ']') depth--;
                else if (name[i] == ',' && depth == 0) comma = i;
            }
            if ( comma > 0 )
            {
                full = name.Substring(0, comma).Trim();
                assembly = new AssemblyName(name.Substring(comma+1));
            }
            else
            {
                full = name.Trim();
            }
        }

        /// <summary>
        /// Compares an object with this instance ignoring the namespace name part of the comparison, 
        /// this is useful when you are just concerned comparing the top most class of an object by
        /// name only and not assembly type.
        /// </summary>
        /// <param name="other">The other object to compare with.</param>
        /// <returns>True of the classes name part (not namespace is the same) fail otherwise.</returns>
        public bool EqualsIgnoringAssembly(Object other)
        {
            if ( other is String )
            {
                String otherString = other as String;
                return FullName.Equals(otherString);
            }
            else if ( other is TypeName )
            {
                TypeName otherTypeName = other as TypeName;
                return FullName.Equals(otherTypeName.FullName);
            }
            return base.Equals(other);
        }

        /// <summary>
        /// Compares and sees if the other object matches this object.
        /// </summary>
        /// <param name="other">The other object to compare with.</param>
        /// <returns>True if the assembly qualitied names are the same.</returns>
        public override bool Equals(Object other)
        {
            if ( other is TypeName )
            {
                TypeName otherTypeName = other as TypeName;
                return AssemblyQualifiedName.Equals(otherTypeName.AssemblyQualifiedName);
            }
            else if ( other is Type )
            {
                Type otherType = other as Type;
                return AssemblyQualifiedName.Equals(otherType.AssemblyQualifiedName);
            }
            return base.Equals(other);
        }

        /// <summary>
        /// Hash of the assembly qualified name.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            string qualified = AssemblyQualifiedName;
            return qualified == null ? 0 : qualified.GetHashCode();
        }

        /// <summary>
        /// Is this the assembly qualified name?
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return AssemblyQualifiedName;
        }
    }

}
