/*
 * Manages one standard compression component for choosing and storing audio or video compression
 * settings. Constructing an instance starts QTML and the movie toolbox, and Dispose shuts both
 * down; the finalizer does so if Dispose is never called. A caller opens the component once with
 * OpenAudio or OpenVideo, then shows a settings dialog or applies saved settings, and reads the
 * settings back. Settings and audio descriptions leave the class as Base64 strings of the raw
 * native bytes. The component field is the shared state: zero means not opened, and the dialog and
 * settings methods throw until it is set.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class SCComponent : IDisposable
    {
        #region Variables
        /// <summary>
        /// Stays IntPtr.Zero until OpenAudio or OpenVideo succeeds, and both open methods use it to
        /// refuse a second open.
        /// </summary>
        private IntPtr component = IntPtr.Zero;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// QTML must be initialized before EnterMovies, because the movie toolbox runs on top of
        /// it.
        /// </summary>
        public SCComponent()
        {
            // Initialize QuickTime
            QTML.Initialize(QTML.Options.Default);
            Movies.EnterMovies();
        }

        /// <summary>
        /// Runs only when Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~SCComponent()
        {
            // Cleanup the settings
            Dispose();
        }
        #endregion

        #region Public Method(s)
        public void Dispose()
        {
            // Shuts down in the reverse order of the constructor: the movie toolbox first, then
            // QTML.
            Movies.ExitMovies();
            QTML.Terminate();
            GC.SuppressFinalize(this);
        }

        public void OpenAudio()
        {
            // A second open on the same object throws instead of overwriting, and so losing, the
            // instance already held.
            if (component != IntPtr.Zero)
            {
                throw new InvalidOperationException("Component has already been opened");
            }

            OSErr error = Components.OpenADefaultComponent(
                // Component type for a compression component
                OSType.StandardCompressionType,
                // standard compression component subtype
                OSType.StandardCompressionSubTypeAudio,
                out component);

            // The native OSErr travels inside the QuickTimeException so the caller can inspect it.
            if (error != OSErr.noErr)
            {
                throw new QuickTimeException("Error opening standard compression component", error);
            }
        }

        public void OpenVideo()
        {
            if (component != IntPtr.Zero)
            {
                throw new InvalidOperationException("Component has already been opened");
            }

            // Differs from OpenAudio only in the subtype passed.
            OSErr error = Components.OpenADefaultComponent(
                // Component type for a compression component
                OSType.StandardCompressionType,
                // standard compression component subtype
                OSType.StandardCompressionSubType,
                out component);

            if (error != OSErr.noErr)
            {
                throw new QuickTimeException("Error opening standard compression component", error);
            }
        }

        public DialogResult ShowSettingsDialog()
        {
            if (component == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            // Blocks while the modal image settings dialog is open. noErr becomes OK, and every
            // other result, a user cancel included, becomes Cancel.
            ComponentResult result = QuickTimeComponents.SCRequestImageSettings(component);
            if (result == ComponentResult.noErr)
            {
                return DialogResult.OK;
            }

            return DialogResult.Cancel;
        }

        public DialogResult ShowSequenceSettingsDialog()
        {
            if (component == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            // Uses the same mapping as ShowSettingsDialog: noErr becomes OK and anything else
            // becomes Cancel.
            ComponentResult result = QuickTimeComponents.SCRequestSequenceSettings(component);
            if (result == ComponentResult.noErr)
            {
                return DialogResult.OK;
            }

            return DialogResult.Cancel;
        }

        public AudioStreamBasicDescription GetAudioStreamBasicDescription()
        {
            // The buffer is sized from the marshalled layout of AudioStreamBasicDescription, so
            // that layout must match the native structure the property fills.
            int size = Marshal.SizeOf(typeof(AudioStreamBasicDescription));
            IntPtr value = Marshal.AllocHGlobal(size);
            try
            {
                int used = 0;
                OSStatus error = ImageCompression.QTGetComponentProperty(
                    component,
                    QTPropertyClass.SCAudio,
                    QTPropertyIdentifier.SCAudioBasicStreamDescription,
                    size,
                    value,
                    out used);
                if (error != OSStatus.noErr)
                {
                    throw new QuickTimeException("Error getting component property", error);
                }

                // PtrToStructure copies the bytes into a managed value, so the returned
                // description stays valid after the finally block frees the buffer.
                AudioStreamBasicDescription description = (AudioStreamBasicDescription)Marshal.PtrToStructure(value, typeof(AudioStreamBasicDescription));
                return (description);
            }
            finally
            {
                // Runs on both the return path and the exception path, so the unmanaged buffer is
                // freed once either way.
                Marshal.FreeHGlobal(value);
            }
        }

        /// <summary>
        /// Reads the same property as GetAudioStreamBasicDescription but returns the raw bytes as
        /// Base64. For example, if the structure marshals to 40 bytes, the string has 56
        /// characters.
        /// </summary>
        public string GetAudioBasicDescription()
        {
            int size = Marshal.SizeOf(typeof(AudioStreamBasicDescription));
            IntPtr value = Marshal.AllocHGlobal(size);
            try
            {
                int used = 0;
                OSStatus error = ImageCompression.QTGetComponentProperty(
                    component,
                    QTPropertyClass.SCAudio,
                    QTPropertyIdentifier.SCAudioBasicStreamDescription,
                    size,
                    value,
                    out used);
                if (error != OSStatus.noErr)
                {
                    throw new QuickTimeException("Error getting component property", error);
                }

                byte[] array = new byte[size];
                Marshal.Copy(value, array, 0, array.Length);
                return (Convert.ToBase64String(array));
            }
            finally
            {
                Marshal.FreeHGlobal(value);
            }
        }

        /// <summary>
        /// Asks the component for the cookie's size first, allocates exactly that many bytes, and
        /// then fetches the cookie into them.
        /// </summary>
        public string GetAudioMagicCookie()
        {
            int size = 0;
            // Starts at zero so that if the info call throws before any allocation, the finally
            // block passes IntPtr.Zero to FreeHGlobal, which ignores it.
            IntPtr value = IntPtr.Zero;
            try
            {
                int used = 0;
                QTPropertyValueType type = 0;
                ComponentPropertyFlags flags = 0;
                OSStatus error = ImageCompression.QTGetComponentPropertyInfo(
                    component,
                    QTPropertyClass.SCAudio,
                    QTPropertyIdentifier.SCAudioMagicCookieProperty,
                    out type,
                    out size,
                    out flags);
                if (error != OSStatus.noErr)
                {
                    throw new QuickTimeException("Error getting component property info", error);
                }

                value = Marshal.AllocHGlobal(size);
                error = ImageCompression.QTGetComponentProperty(
                    component,
                    QTPropertyClass.SCAudio,
                    QTPropertyIdentifier.SCAudioMagicCookieProperty,
                    size,
                    value,
                    out used);
                if (error != OSStatus.noErr)
                {
                    throw new QuickTimeException("Error getting component property", error);
                }

                byte[] array = new byte[size];
                Marshal.Copy(value, array, 0, array.Length);
                return (Convert.ToBase64String(array));
            }
            finally
            {
                Marshal.FreeHGlobal(value);
            }
        }

        /// <summary>
        /// A null string is ignored. A string that is not valid Base64 makes FromBase64String throw
        /// a FormatException before the component is touched.
        /// </summary>
        public void SetSettings(string settings)
        {
            if (settings == null)
            {
                return;
            }

            SetSettings(Convert.FromBase64String(settings));
        }

        public void SetSettings(byte[] settings)
        {
            // Null is checked before the open state, so SetSettings(null) returns quietly even on
            // an unopened component.
            if (settings == null)
            {
                return;
            }

            if (component == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            // NewHandleClear returns a handle, which is a pointer to a pointer to the zeroed
            // block. ReadIntPtr dereferences it once to get the address the bytes are copied to.
            IntPtr handle = Memory.NewHandleClear(settings.Length);
            IntPtr value = Marshal.ReadIntPtr(handle);
            Marshal.Copy(settings, 0, value, settings.Length);
            ComponentResult error = QuickTimeComponents.SCSetSettingsFromAtomContainer(component, handle);
            // The handle is disposed before the error check, so it is released on both success and
            // failure.
            Memory.DisposeHandle(handle);
            if (error != ComponentResult.noErr)
            {
                throw new QuickTimeException("Error initializing the component settings", error);
            }
        }

        public string GetSettings()
        {
            if (component == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            IntPtr handle = IntPtr.Zero;
            // The component allocates the returned handle, and this method owns it from here and
            // disposes it after copying.
            ComponentResult error = QuickTimeComponents.SCGetSettingsAsAtomContainer(component, out handle);
            if (error != ComponentResult.noErr)
            {
                throw new QuickTimeException("Error getting the component settings", error);
            }

            // The byte count comes from the handle's size, and the data is reached through the
            // handle's master pointer, as in SetSettings.
            byte[] buffer = new byte[Memory.GetHandleSize(handle)];
            IntPtr atoms = Marshal.ReadIntPtr(handle);
            Marshal.Copy(atoms, buffer, 0, buffer.Length);
            Memory.DisposeHandle(handle);
            // The result round-trips through SetSettings(string), which decodes it and rebuilds a
            // handle of the same length.
            return (Convert.ToBase64String(buffer));
        }
        #endregion
    }
}
