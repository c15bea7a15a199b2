/*
 * Reads the video parameters of a .ESSENCE file from its first 400 bytes, after checking that the
 * path exists and has that extension. Audio, start timecode and duration are reported as null,
 * null and 0, so GetClipFromFile gives such a clip its default timecode and an End equal to its
 * Start.
 */
using System;
using System.Windows;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.Converters
{
    [System.ComponentModel.Description("TODO: Split the utility methods into a separate, static class")]
    public class EssenceToClipConverter: BaseClipConverter
    {
        public override void GetParamsFromFile(string filePath, 
                                               out Video video, 
                                               out Audio audio,
                                               out TimeCode startTimeCode, 
                                               out long duration)
        {
            // Both checks throw ArgumentException, which GetClipFromFile catches and turns into a
            // null clip.
            if (string.IsNullOrEmpty(filePath) || !(System.IO.File.Exists(filePath)))
            {
                throw new ArgumentException(string.Format("filePath does not exist: {0}", filePath));
            }

            if (System.IO.Path.GetExtension(filePath).ToUpper() != ESSENCEEXTENSION)
            {
                throw new ArgumentException(string.Format("{0} does not have a {1} extension.", filePath, ESSENCEEXTENSION));
            }

            audio = null;
            startTimeCode = null;
            duration = 0;
            
            
            System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try
            {
            // Read can return fewer bytes than requested for a short file; the unread part of the
            // buffer stays zero.
            byte[] header = new byte[400];
            fs.Read(header, 0, header.Length);

            video = GetVideoParamsFromFrame(header);
            
           

            }
            finally
            {
                // The stream is closed on every path, including when Read or parsing throws.
                fs.Close();
            }

            
        }
    }
}
