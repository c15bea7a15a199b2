/*
 * Wraps a QuickTime data reference, which is an unmanaged handle plus an OSType telling what the
 * handle's data holds, and owns that handle until it is disposed. Static factories build instances
 * from a raw handle, from a full path resolved by QuickTime through a temporary CFString, or from
 * the data references attached to a media. Dispose frees the handle, and the finalizer calls
 * Dispose so a wrapper that is never disposed still frees its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime {
    // =============================================================================
    //	DataReference is a handle with an associated type.
    //	The type defines what kind of data is stored in the handle.

    public class DataReference : IDisposable {
        // -----------------------------------------------------------------------------
        //	DataReference
        //	Constructs datareference from a memory handle.

        public static DataReference GetDataReferenceForHandle(IntPtr handle) {
            IntPtr temp = IntPtr.Zero;
            // hand must point to handle (Handle was meant to be promoted)
            // temp will point to newly created handle.
            Memory.PtrToHand(ref handle, ref temp, 4);
            // The new handle's data is the value of the argument handle, and the reference is
            // tagged hndl. Dispose uses that tag to free the argument handle too, so the caller
            // gives up ownership of it.
            return new DataReference(temp, OSType.hndl, DataRefAttributes.None);
        }

        // -----------------------------------------------------------------------------
        //	DataReference
        //	Constructs datareference from a file URL.

        public static DataReference GetDataReferenceForPath(string path, QTPathStyle style) {
            IntPtr a = CoreFoundation.CFAllocatorGetDefault();
            // With ASCII encoding, CFStringCreateWithCString returns null for a path it cannot
            // convert, and the next check turns that into an exception.
            IntPtr s = CoreFoundation.CFStringCreateWithCString(a, path, CFStringEncoding.ASCII);

            if (s == IntPtr.Zero) {
                throw new NullReferenceException("Error creating CFStringRef");
            }

            try {
                IntPtr r;
                OSType t;

                // just create a refrence,  no additional flags.
                OSErr err = Movies.QTNewDataReferenceFromFullPathCFString(s, style, 0, out r, out t);

                if (err != OSErr.noErr) {
                    throw new QuickTimeException("Error creating data reference", err);
                }

                return new DataReference(r, t, DataRefAttributes.None);
            } finally {
                // Because this runs in finally, the CFString is released whether QuickTime
                // succeeds or the error check throws.
                CoreFoundation.CFRelease(s);
            }
        }

        // -----------------------------------------------------------------------------
        //	GetMediaDataReferences
        //	Constructs multiple datareferences from a media.

        public static DataReference[] GetMediaDataReferences(IntPtr media) {
            short count;

            if (Movies.GetMediaDataRefCount(media, out count) != OSErr.noErr) {
                // A failed count query gives null, while a count of zero gives an empty array.
                return null;
            }

            DataReference[] references = new DataReference[count];

            for (int i = 0; i < references.Length; i++) {
                IntPtr handle;
                OSType type;
                DataRefAttributes attributes;

                // QuickTime numbers data references from 1, hence i + 1. A failed fetch leaves
                // that slot null, so callers must check each element.
                if (Movies.GetMediaDataRef(media, (short)(i + 1), out handle, out type, out attributes) == OSErr.noErr) {
                    references[i] = new DataReference(handle, type, attributes);
                }
            }

            return references;
        }

        // instance data
        private IntPtr handle = IntPtr.Zero;
        private OSType type;
        private DataRefAttributes attributes;

        /// <summary>
        /// Instances come only from the factories or subclasses, and the wrapper takes ownership of
        /// handle.
        /// </summary>
        protected DataReference(IntPtr handle, OSType type, DataRefAttributes attributes) {
            this.handle = handle;
            this.type = type;
            this.attributes = attributes;
        }

        ~DataReference() {
            Dispose();
        }

        public void Dispose() {
            if (handle != IntPtr.Zero) {
                if (type == OSType.hndl) {
                    // For a hndl reference, the first read follows the master pointer to the data
                    // and the second reads the handle value stored there. That inner handle is
                    // freed before the outer one.
                    IntPtr h = Marshal.ReadIntPtr(Marshal.ReadIntPtr(handle));
                    Memory.DisposeHandle(h);
                }
                Memory.DisposeHandle(handle);
                // Zeroing the field makes any later Dispose, including the finalizer's, skip the
                // frees.
                handle = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        // -----------------------------------------------------------------------------

        public IntPtr Handle {
            get {
                return handle;
            }
        }

        public OSType Type {
            get {
                return type;
            }
        }
    }
}
