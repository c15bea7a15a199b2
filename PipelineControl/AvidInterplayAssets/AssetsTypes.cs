/*
 * Describes, for XmlSerializer, the XML shapes of the assets service's requests and replies, with
 * every element placed in the assets types namespace. A folder listing goes out as
 * GetChildrenType, which holds a URI and three optional include flags. It comes back as
 * GetChildrenResponseType: Results carries the child URIs, and Errors carries message and details
 * pairs. UserCredentialsType is the object the request messages place in their SOAP header. The
 * many empty types serialize as bare elements, and any child elements the service sends inside
 * them are skipped when reading instead of causing a failure.
 */
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
    // Data types of the Assets service. Only the members that the settings screen reads or writes
    // are written out; the other operations' types are passed through as they are.

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class UserCredentialsType {
        /// <summary>
        /// The Order numbers put Username before Password on the wire. Once one member of a type
        /// has an Order, XmlSerializer requires every serialized member of that type to have one,
        /// so a new member added here needs one too or building the serializer throws.
        /// </summary>
        [XmlElement(Order=0)]
        public string Username { get; set; }
        /// <summary>
        /// A null value writes no Password element at all, because the string is not marked
        /// nullable.
        /// </summary>
        [XmlElement(Order=1)]
        public string Password { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetChildrenType {
        /// <summary>
        /// This is the folder whose children are listed. It has no Specified companion, so it is
        /// written whenever it is non-null and left out when it is null.
        /// </summary>
        [XmlElement(Order=0)]
        public string InterplayURI { get; set; }
        /// <summary>
        /// The value alone does not decide whether the element is sent: XmlSerializer writes it
        /// only when IncludeFoldersSpecified is true. Example: IncludeFolders = true with the flag
        /// left at its default of false sends no IncludeFolders element at all.
        /// </summary>
        [XmlElement(Order=1)]
        public bool IncludeFolders { get; set; }
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML, and the serializer finds it by the name
        /// pattern of member name plus Specified. When a reply is read, the flag is set to true
        /// whenever the matching element was present.
        /// </summary>
        [XmlIgnore]
        public bool IncludeFoldersSpecified { get; set; }
        /// <summary>
        /// This follows the same pattern at position 2. Example: IncludeFilesSpecified = true with
        /// IncludeFiles left false sends an explicit false element instead of leaving the element
        /// out.
        /// </summary>
        [XmlElement(Order=2)]
        public bool IncludeFiles { get; set; }
        /// <summary>
        /// Set this together with IncludeFiles. The two are linked only by name, so renaming either
        /// property breaks the pairing.
        /// </summary>
        [XmlIgnore]
        public bool IncludeFilesSpecified { get; set; }
        /// <summary>
        /// This comes last, after the two other flags, and the elements that are present are
        /// written in Order sequence.
        /// </summary>
        [XmlElement(Order=3)]
        public bool IncludeMOBs { get; set; }
        /// <summary>
        /// If all three Specified flags are false, the request carries only the InterplayURI
        /// element.
        /// </summary>
        [XmlIgnore]
        public bool IncludeMOBsSpecified { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetChildrenResponseType {
        /// <summary>
        /// XmlArray wraps the list as a Results element holding one AssetDescription element per
        /// entry. If the reply has no Results element, the property stays null, so callers must
        /// check before iterating. IsNullable=false means no xsi:nil item is written for a null
        /// entry.
        /// </summary>
        [XmlArray(Order=0)]
        [XmlArrayItem("AssetDescription", IsNullable=false)]
        public AssetDescriptionType[] Results { get; set; }
        /// <summary>
        /// Errors comes after Results and has the same wrapper shape, with Error items. The type
        /// allows both arrays to be filled in one reply, and either one is null when its wrapper
        /// element is absent.
        /// </summary>
        [XmlArray(Order=1)]
        [XmlArrayItem("Error", IsNullable=false)]
        public ErrorType[] Errors { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class AssetDescriptionType {
        /// <summary>
        /// This is the only element mapped from an asset description. Any other child elements in
        /// the reply are skipped when reading.
        /// </summary>
        [XmlElement(Order=0)]
        public string InterplayURI { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class ErrorType {
        /// <summary>
        /// Message comes before Details. Both are plain strings and stay null when the service
        /// leaves them out.
        /// </summary>
        [XmlElement(Order=0)]
        public string Message { get; set; }
        [XmlElement(Order=1)]
        public string Details { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class AddReservationResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class AddReservationType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class AddRestrictionsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class AddRestrictionsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CheckInAAFResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CheckInAAFType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CheckInResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CheckInType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateFolderResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateFolderType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateFoldersResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateFoldersType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateMasterClipResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateMasterClipType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateShotlistResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateShotlistType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateSubclipResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class CreateSubclipType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class DeleteAssetsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class DeleteAssetsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class DuplicateResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class DuplicateType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class FindLinksResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class FindLinksType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class FindRelativesResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class FindRelativesType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetAttributesResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetAttributesType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetCategoriesResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetCategoriesType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetCustomUserAttributesResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetCustomUserAttributesType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetFileDetailsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetFileDetailsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetHeadframeResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetHeadframeType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetLatestResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetLatestType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetLocatorsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetLocatorsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetMetaSyncXMLResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetMetaSyncXMLType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetReservationsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetReservationsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetResolutionsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetResolutionsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetRestrictionsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetRestrictionsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetStreamingURLResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetStreamingURLType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class GetUMIDLocatorsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class LinkToMOBResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class LinkToMOBType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class ModifyFolderACLsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class ModifyFolderACLsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class MoveResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class MoveType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class RemoveLocatorsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class RemoveLocatorsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class RemoveReservationsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class RemoveReservationsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class RemoveUMIDLocatorsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SaveLocatorsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SaveLocatorsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SaveUMIDLocatorsResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SaveUMIDLocatorsType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SearchResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SearchType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SetAttributesResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SetAttributesType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SetCategoriesResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SetCategoriesType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SetHeadframeResponseType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/assets/types")]
    public partial class SetHeadframeType {
    }

}
