/*
 * Enumerations of CMIS repository capabilities and options. Each is bound by DataContract to a
 * contract name in the CMIS core namespace, so WCF's DataContractSerializer writes and reads each
 * member as the lower-case text in its EnumMember Value, not as its integer. The integers matter
 * only in process: renumbering a member leaves the XML unchanged, while changing a Value string
 * changes what is sent and what is accepted.
 */
namespace SdC_ConservazioneSDK.CMIS
{
    /// <summary>
    /// The member numbered 0 is what an unset field of this type holds, so a new object reads as
    /// repositorydetermined until something sets it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "enumACLPropagation", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum AclPropagation : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "repositorydetermined")]
        repositorydetermined = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "objectonly")]
        objectonly = 1,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "propagate")]
        propagate = 2,
    }

    /// <summary>
    /// Here none is 2, not 0 as in the other enums, so a default or a cast from 0 means anytime;
    /// compare by member, not by number, across these enums.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "enumCapabilityContentStreamUpdates", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum CapabilityContentStreamUpdates : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "anytime")]
        anytime = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "pwconly")]
        pwconly = 1,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "none")]
        none = 2,
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "enumCapabilityRendition", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum CapabilityRendition : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "none")]
        none = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "read")]
        read = 1,
    }

    /// <summary>
    /// Members are told apart on the wire only by their Value text, so incoming XML must carry one
    /// of these three spellings.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "enumCapabilityJoin", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum CapabilityJoin : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "none")]
        none = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "inneronly")]
        inneronly = 1,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "innerandouter")]
        innerandouter = 2,
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "enumCapabilityACL", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum CapabilityAcl : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "none")]
        none = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "discover")]
        discover = 1,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "manage")]
        manage = 2,
    }

    /// <summary>
    /// Only the listed members carry a contract name; a value such as (SupportedPermissions)3,
    /// reached by casting an integer, has none and cannot be serialized.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "enumSupportedPermissions", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum SupportedPermissions : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "basic")]
        basic = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "repository")]
        repository = 1,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "both")]
        both = 2,
    }

    /// <summary>
    /// The default, 0, is none; a value read from XML is picked by its text, whatever integer it
    /// maps to here.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "enumVersioningState", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum VersioningState : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "none")]
        none = 0,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "checkedout")]
        checkedout = 1,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "major")]
        major = 2,
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "minor")]
        minor = 3,
    }
}
