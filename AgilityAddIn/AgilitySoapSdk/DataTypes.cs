/*
 * Declares the data classes that XmlSerializer maps to elements of a SOAP service's messages, and
 * their XmlType attributes place all of them in one shared XML namespace. BasicJob,
 * JobSubmitStatus, ProfileSummary and ProfileSpace carry plain string properties. The remaining
 * classes declare no members, so child elements inside them have nothing to bind to.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk {
    using System.Xml.Serialization;

    // The SOAP data types that the service contract names. The add-in reads or writes only the
    // members given here; the others travel as names in the contract.

    /// <remarks/>
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class BasicJob {
        /// <summary>
        /// Each property is a public read-write string, which XmlSerializer maps to a child element
        /// of the same name; a null value is left out of the written message.
        /// </summary>
        public string SourceMedia { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Copyright { get; set; }
        public string JobProfile { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class JobSubmitStatus {
        /// <summary>
        /// Any other elements in a submit result have no matching property here and are skipped
        /// when the response is deserialized.
        /// </summary>
        public string ExceptionText { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class ProfileSummary {
        /// <summary>
        /// Both values are kept as raw strings with no parsing or checking.
        /// </summary>
        public string Name { get; set; }
        public string Type { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class ProfileSpace {
        public string Name { get; set; }
    }

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, and each of these empty classes has
    /// the implicit one, so an instance can still be created while a message is read.
    /// </summary>
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class JobDetail { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class JobSummary { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class JobNotification { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class TimedJob { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class Setting { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class NodeInfo { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class AppUser { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class Role { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class Permission { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class TaskStream { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class LicenseList { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class UserDefinedMetaData { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class IpCapture { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class ProfileType { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class VodPackageSpec { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class InputFileSpec { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class MultiPackageSpec { }
    [XmlType(Namespace="http://anystream.com/agility/api")]
    public class PackageSpec { }
}
