/*
 * Builds the path of a configuration file that sits beside the executing assembly and is named
 * after it, computing it on first use and then reusing the cached value.
 */
using System;
using System.Reflection;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    static internal class EndPointConfigProperties
    {
        private static String configFilePath = String.Empty;

        public static String ConfigFilePathFromAssemblyName
        {
            get
            {
                // An empty string marks the path as not yet built; for an assembly at dir\X.dll
                // the result is dir\X.dll.config.
                if (String.IsNullOrEmpty(configFilePath))
                {
                    var assemblyPath = Assembly.GetExecutingAssembly().Location;
                    var directory = Path.GetDirectoryName(assemblyPath);
                    var fileName = Path.GetFileNameWithoutExtension(assemblyPath);
                    configFilePath = Path.Combine(directory, fileName + ".dll.config");
                }

                return configFilePath;
            }
        }
    }
}
