/*
 * Holds the log document's timecode-break analysis settings: whether analysis is active and its
 * threshold. Each setting is stored under an element name that differs from its property name, and
 * OnPropertyChanged is called only on change.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    using System.Xml.Serialization;

	[XmlRoot("Log", Namespace = "urn:obratia.net:soa:core")]
	public class LogDocument : DocumentBase
	{
        bool timecodeBreakEnabled;
        [XmlElement("TimeCodeBreakAnalyzer_IsActive", Namespace = "urn:obratia.net:soa:core")]
        public bool TimecodeBreakEnabled
        {
            get { return timecodeBreakEnabled; }
            set
            {
                if (timecodeBreakEnabled != value)
                {
                    timecodeBreakEnabled = value;
                    OnPropertyChanged("TimecodeBreakEnabled");
                }
            }
        }

        /// <summary>
        /// Defaults to 1, and a loaded document without this element keeps that default. No range
        /// check is applied.
        /// </summary>
        int timecodeBreakThreshold = 1;
        [XmlElement("TimeCodeBreakAnalyzer_Threshold", Namespace = "urn:obratia.net:soa:core")]
        public int TimecodeBreakThreshold
        {
            get { return timecodeBreakThreshold; }
            set
            {
                if (timecodeBreakThreshold != value)
                {
                    timecodeBreakThreshold = value;
                    OnPropertyChanged("TimecodeBreakThreshold");
                }
            }
        }

        /// <summary>
        /// Returns a document that holds only the defaults: analysis off and a threshold of 1.
        /// </summary>
        public static LogDocument Test()
        {
            var result = new LogDocument();

            return result;
        }
	}

}
