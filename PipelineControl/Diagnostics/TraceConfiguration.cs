using System.Configuration;

namespace Obratia.Soa.Application.Pipeline.Diagnostics
{
    /// <summary>
    /// Configures tracing and log file options.
    /// </summary>
    public class TraceConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TraceConfiguration()
        {
        }

        /// <summary>
        /// Gets or sets the name of the log file.
        /// </summary>
        /// <value>
        /// The name of the log file.
        /// </value>
        [ConfigurationProperty("logfilename")]
        public string LogFileName
        {
            // This is neither required nor given a default, so it is null when the attribute is
            // missing.
            get { return (string)this["logfilename"]; }
            set { this["logfilename"] = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of log files before cycling.
        /// </summary>
        /// <value>
        /// The maximum number of log files.
        /// </value>
        [ConfigurationProperty("maxfilecount", IsRequired = true, DefaultValue = 3)]
        [IntegerValidator(MinValue = 1, MaxValue = 32)]
        public int MaxFileCount
        {
            // The value is checked against 1 to 32 when the section is read. It defaults to 3.
            get { return (int)this["maxfilecount"]; }
            set { this["maxfilecount"] = value; }
        }

        /// <summary>
        /// Gets or sets maximum size in bytes for each log file.
        /// </summary>
        /// <value>
        /// Maximum size in bytes for each log file.
        /// </value>
        [ConfigurationProperty("maxfilesize", IsRequired = true, DefaultValue = 8192)]
        [IntegerValidator(MinValue = 8 * 1024, MaxValue = 2 * 1000 * 1000)]
        public int MaxFileSize
        {
            // Bytes per file, from 8192 (8 * 1024) to 2,000,000. The upper bound is decimal, not 2
            // * 1024 * 1024 = 2,097,152. The default equals the minimum.
            get { return (int)this["maxfilesize"]; }
            set { this["maxfilesize"] = value; }
        }
    }
}
