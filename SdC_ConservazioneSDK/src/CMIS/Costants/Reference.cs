#pragma warning disable 1591

namespace SdC_ConservazioneSDK.CMIS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AllowableActionsKey", Namespace="http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum AllowableActionsKey : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetDescendents.Folder")]
        canGetDescendentsFolder = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetChildren.Folder")]
        canGetChildrenFolder = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetParents.Folder")]
        canGetParentsFolder = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetFolderParent.Object")]
        canGetFolderParentObject = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateDocument.Type")]
        canCreateDocumentType = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateDocument.Folder")]
        canCreateDocumentFolder = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateFolder.Type")]
        canCreateFolderType = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateFolder.Folder")]
        canCreateFolderFolder = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateRelationship.Type")]
        canCreateRelationshipType = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateRelationship.Source")]
        canCreateRelationshipSource = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreateRelationship.Target")]
        canCreateRelationshipTarget = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCreatePolicy.Type")]
        canCreatePolicyType = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetProperties.Object")]
        canGetPropertiesObject = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canViewContent.Object")]
        canViewContentObject = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canUpdateProperties.Object")]
        canUpdatePropertiesObject = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canMove.Object")]
        canMoveObject = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canMove.Target")]
        canMoveTarget = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canMove.Source")]
        canMoveSource = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canDelete.Object")]
        canDeleteObject = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canDeleteTree.Folder")]
        canDeleteTreeFolder = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canSetContent.Document")]
        canSetContentDocument = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canDeleteContent.Document")]
        canDeleteContentDocument = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canAddToFolder.Object")]
        canAddToFolderObject = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canAddToFolder.Folder")]
        canAddToFolderFolder = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canRemoveFromFolder.Object")]
        canRemoveFromFolderObject = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canRemoveFromFolder.Folder")]
        canRemoveFromFolderFolder = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCheckout.Document")]
        canCheckoutDocument = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCancelCheckout.Document")]
        canCancelCheckoutDocument = 27,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canCheckin.Document")]
        canCheckinDocument = 28,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetAllVersions.VersionSeries")]
        canGetAllVersionsVersionSeries = 29,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetObjectRelationships.Object")]
        canGetObjectRelationshipsObject = 30,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canAddPolicy.Object")]
        canAddPolicyObject = 31,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canAddPolicy.Policy")]
        canAddPolicyPolicy = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canRemovePolicy.Object")]
        canRemovePolicyObject = 33,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canRemovePolicy.Policy")]
        canRemovePolicyPolicy = 34,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetAppliedPolicies.Object")]
        canGetAppliedPoliciesObject = 35,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canGetACL.Object")]
        canGetACLObject = 36,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="canApplyACL.Object")]
        canApplyACLObject = 37,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BaseObjectTypeId", Namespace="http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum BaseObjectTypeId : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="cmis:document")]
        cmisdocument = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="cmis:folder")]
        cmisfolder = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="cmis:relationship")]
        cmisrelationship = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="cmis:policy")]
        cmispolicy = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CapabilityChanges", Namespace="http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum CapabilityChanges : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        none = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        objectidsonly = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        properties = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        all = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CapabilityQuery", Namespace="http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public enum CapabilityQuery : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        none = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        metadataonly = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        fulltextonly = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        bothseparate = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        bothcombined = 4,
    }
}

#pragma warning restore 1591
