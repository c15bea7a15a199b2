/*
 * Declares the QTMLClient.dll entry points for finding, opening and closing QuickTime components.
 * A caller opens an instance with OpenAComponent or OpenADefaultComponent, uses it, and later
 * passes that same instance to CloseComponent.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class Components
    {
        // Public Method(s)
        [DllImport("QTMLClient.dll", EntryPoint = "FindNextComponent")]
        public static extern IntPtr FindNextComponent(IntPtr component, ref ComponentDescription description);
        
        [DllImport("QTMLClient.dll", EntryPoint = "OpenAComponent")]
        public static extern OSErr OpenAComponent(IntPtr component, out IntPtr instance);
        
        /// <summary>
        /// The instance arrives through the out parameter, and the returned OSErr says whether it
        /// can be used.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "OpenADefaultComponent")]
        public static extern OSErr OpenADefaultComponent(OSType type, OSType subtype, out IntPtr instance);
                
        [DllImport("QTMLClient.dll", EntryPoint = "CloseComponent")]
        public static extern OSErr CloseComponent(IntPtr instance);
    }
}
