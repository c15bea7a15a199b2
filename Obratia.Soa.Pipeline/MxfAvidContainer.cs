using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// The named identifier of a specific collection of properties defined by a container.
    /// </summary>
    [CollectionIdentifier("BAF4E353-1E18-4a82-A03F-896D70E9EDCB")]
	public class MxfAvidContainer : Container
	{
		private string path;

		private string webServiceUri;
        private string interplayUri;
        private string username;
        private string password;

        /// <summary>
        /// Gets a string containing a textual representation of the container item.
        /// </summary>
        public static string DisplayName
        { get { return "Avid AAF+MXF"; } }

        private readonly SymmetricAlgorithm rc2Crypto = SymmetricAlgorithm.Create("RC2");

        private readonly byte[] key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };

        private readonly byte[] iv = new byte[] { 0x4d, 0x4f, 0x52, 0x50, 0x48, 0x45, 0x4f, 0x55 };


		/// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
		public MxfAvidContainer()
		{
            rc2Crypto.KeySize = key.Length * 8;
            rc2Crypto.Key = key;
            rc2Crypto.IV = iv;
		}


        /// <summary>
        /// Releases allocated resources.
        /// </summary>
		~MxfAvidContainer()
		{
		}


		/// <summary>
		/// Gets an identifier for the container.
		/// </summary>
		public override string Name
		{ get { return "Avid AAF+MXF"; } }


		/// <summary>
		/// Gets the extension of clips written to the container.
		/// </summary>
		public override string Extension
		{ get { return null; } }


        /// <summary>
        /// Gets or sets the model associated with the storage device.
        /// </summary>
        [PropertyIdentifier("B5F03EB8-FA0E-4a20-A77B-5CFBF08163B4")]
        public override Guid StorageModel
        {
            get { return Guid.Empty; }
            set { if (value != Guid.Empty) throw new NotSupportedException(); }
        }


        /// <summary>
        /// Gets or sets the path to the shared storage area Avid media folder.
        /// </summary>
        [PropertyIdentifier("9AA0BFB4-EBF1-4412-AD19-68E2EDA144D7")]
        public virtual string SharedPath
        {
            get { return path; }
            set { path = value; }
        }


        /// <summary>
        /// Gets or sets the application path to the Avid Interplay Web Service.
        /// </summary>
        [PropertyIdentifier("42DC447C-441A-496f-8605-3CC10DB3FC36")]
		public virtual string WebServiceUri
        {
            get { return webServiceUri; }
            set
            {
                if (value == null)
                    webServiceUri = null;
                else
                    webServiceUri = value.TrimEnd();
            }
        }


        /// <summary>
        /// Gets or sets the application path to Avid Interplay.
        /// </summary>
        [PropertyIdentifier("AAF45010-D394-4944-A479-F37D8D760D5F")]
		public virtual string InterplayUri
        {
            get { return interplayUri; }
            set
            {
                if (value == null)
                    interplayUri = null;
                else
                    interplayUri = value.TrimEnd();
            }
        }


		/// <summary>
        /// Gets or sets the Avid Interplay user name.
        /// </summary>
        [PropertyIdentifier("EF12EC1B-D01D-47da-BC2E-14BDBDF1C510")]
        public virtual string Username
        {
            get { return username; }
            set { username = value; }
        }


        /// <summary>
        /// Gets or sets the Avid Interplay password.
        /// </summary>
        [PropertyIdentifier("42DACC66-1785-4738-AB78-4A6AD7CBB848")]
        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }


        /// <summary>
        /// Gets the recommended buffering delay when recording to the container.
        /// </summary>
        public override long WriterDelay
        { get { return 0; } }


        /// <summary>
        /// Determines if the container supports audio recording in the given context.
        /// </summary>
        /// <param name="format">The encoded audio format.</param>
        /// <param name="channels">The number of audio channels.</param>
        /// <param name="rate">The rate in Hertzs.</param>
        /// <returns>Returns true if the container supports the given audio context.</returns>
        public override bool SupportsAudio(AudioFormat format, int channels, int rate)
		{
            if (channels > 8)
                return false;

            switch (format)
            {
                case AudioFormat.Pcm16: return true;
                case AudioFormat.Pcm24: return true;
            }

            return false;
		}


        /// <summary>
        /// Determines if the container supports audio recording on the given tracks.
        /// </summary>
        public override bool SupportsAudioTracks(List<Presentation.AudioTrack> audioTracks)
        {
            return audioTracks.Count > 0 && audioTracks.TrueForAll(t => t.Channels == 1);
        }


        /// <summary>
        /// Determines if the container supports video recording in the given context.
        /// </summary>
        /// <param name="format">The encoded video format.</param>
        /// <param name="vertical">The vertical resolution.</param>
        /// <param name="rate">The rate in frames per second.</param>
        /// <returns>Returns true if the container supports the given video context.</returns>
        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
		{
			switch(format)
			{
				// DV/DVC
                case VideoFormat.Ntsc: return true;
                case VideoFormat.Pal: return true;

                // DVCPro
                case VideoFormat.DvcProNtsc: return true;
                case VideoFormat.DvcProPal: return true;

                // DVCPro50
                case VideoFormat.DvcPro50Ntsc: return true;
                case VideoFormat.DvcPro50Pal: return true;

                // DVCProHd
                case VideoFormat.DvcProHd1080p25: return true;
                case VideoFormat.DvcProHd1080p30: return true;
                case VideoFormat.DvcProHd1080i50: return true;
                case VideoFormat.DvcProHd1080i60: return true;
                case VideoFormat.DvcProHd720p60: return rate != 23.976;
                case VideoFormat.DvcProHd720p50: return true;

                // Imx
                case VideoFormat.Imx30Ntsc: return true;
                case VideoFormat.Imx30Pal: return true;
                case VideoFormat.Imx40Ntsc: return true;
                case VideoFormat.Imx40Pal: return true;
                case VideoFormat.Imx50Ntsc: return true;
                case VideoFormat.Imx50Pal: return true;

                // Dnx and 10 Bit
                case VideoFormat.DnxHd:  return true;
                case VideoFormat.DnxHdSq: return true;
                case VideoFormat.DnxHdPr: return true;
                case VideoFormat.Dnx: return true;
            }

			return false;
		}


        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            int frameSize = presentation.FrameSize;
            if (frameSize == 0)
                return null;

			switch(presentation.VideoFormat)
			{
				// DV/DVC
                case VideoFormat.Ntsc: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.Pal: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                // DVCPro
                case VideoFormat.DvcProNtsc: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcProPal: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                // DVCPro50
                case VideoFormat.DvcPro50Ntsc: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcPro50Pal: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                // DVCProHd
                case VideoFormat.DvcProHd1080p25: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcProHd1080p30: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcProHd1080i50: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcProHd1080i60: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcProHd720p60: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DvcProHd720p50: 
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                // Imx
                case VideoFormat.Imx30Ntsc: 
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 4096);

                case VideoFormat.Imx30Pal: 
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 4096);

                case VideoFormat.Imx40Ntsc: 
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 4096);

                case VideoFormat.Imx40Pal: 
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 4096);

                case VideoFormat.Imx50Ntsc: 
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 4096);

                case VideoFormat.Imx50Pal: 
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 4096);

                // Dnx and 10 Bit
                case VideoFormat.DnxHd: 
                    return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DnxHdSq:
                    return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.DnxHdPr:
                    return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

                case VideoFormat.Dnx:
                    return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
            }

			return null;
        }


		/// <summary>
		/// Gets an object representing the container.
		/// </summary>
 		/// <returns>Returns an object derived from the abstract <see cref="Component"/> class.</returns>
        public override Obratia.Soa.Vocabulary.Container GetContainer()
        {
            Obratia.Soa.Vocabulary.Container c = base.GetContainer();
            c.Description = "Avid AAF and OPAtom MXF";

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "SharedPath");
                Parameter p = c.AddParameter(id, typeof(string));

                p.Name = "Shared Storage Path";
                p.Value = SharedPath;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "WebServiceUri");
                Parameter p = c.AddParameter(id, typeof(string));

                p.Name = "Web Service URI";
                p.Value = WebServiceUri;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "InterplayUri");
                Parameter p = c.AddParameter(id, typeof(string));

                p.Name = "Interplay URI";
                p.Value = InterplayUri;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "Username");
                Parameter p = c.AddParameter(id, typeof(string));

                p.Name = "Username";
                p.Value = Username;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "Password");
                Parameter p = c.AddParameter(id, typeof(string));

                p.Name = "Password";
                MemoryStream mem = new MemoryStream();

                using (ICryptoTransform crypto = rc2Crypto.CreateEncryptor())
                {
                    CryptoStream cs = new CryptoStream(mem, crypto, CryptoStreamMode.Write);
                    StreamWriter sw = new StreamWriter(cs, Encoding.UTF8);

                    sw.Write(Password);
                    sw.Flush();
                    cs.FlushFinalBlock();
                }

                mem.Position = 0;
                p.Value = Convert.ToBase64String(mem.GetBuffer(), 0, (int)mem.Length);

                mem.Flush();
                mem.Close();

            }

            return c;
        }


		/// <summary>
		/// Sets an object representing the container.
		/// </summary>
 		/// <param name="container">An object derived from the abstract <see cref="Component"/> class.</param>
        public override void SetContainer(Obratia.Soa.Vocabulary.Container container)
        {
            base.SetContainer(container);

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "SharedPath");
                Parameter p = container[id];

                if (p != null)
                    SharedPath = p.Value as string;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "WebServiceUri");
                Parameter p = container[id];

                if (p != null)
                    WebServiceUri = p.Value as string;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "InterplayUri");
                Parameter p = container[id];

                if (p != null)
                    InterplayUri = p.Value as string;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "Username");
                Parameter p = container[id];

                if (p != null)
                    Username = p.Value as string;
            }

            {
                Guid id = PropertyIdentifierAttribute.FromType(GetType(), "Password");
                Parameter p = container[id];

                if (p != null)
                {
                    using (ICryptoTransform crypto = rc2Crypto.CreateDecryptor())
                    {
                        byte[] encryptedBytes = Convert.FromBase64String(p.Value as string);

                        MemoryStream membuff = new MemoryStream();
                        membuff.Write(encryptedBytes, 0, encryptedBytes.Length);
                        membuff.Position = 0;

                        using (CryptoStream cs = new CryptoStream(membuff, crypto, CryptoStreamMode.Read))
                        {
                            StreamReader sr = new StreamReader(cs, Encoding.UTF8);
                            Password = sr.ReadToEnd();
                        }

                        membuff.Flush();
                        membuff.Close();
                    }
                }
            }
        }


		/// <summary>
		/// Gets an object for recording clips to the container.
		/// </summary>
		public override Writer GetWriter(Clip clip, TimeCode start, int duration)
		{
			return new AvidMxfWriter(this, clip, start, duration);
		}
	}
}
