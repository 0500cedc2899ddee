/*
 * Enums for the annotations namespace. The [Flags] enums hold bit values that can be combined, and
 * some members are defined as unions of other members.
 */
using System;

namespace CyreNia.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE,
        IS_FALSE,
        IS_NULL,
        IS_NOT_NULL
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent evaluates to 6, which is ModifyExistingContent's bit 2 plus bit 4, so it
        /// includes ModifyExistingContent.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4,
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default evaluates to 1 | 2 | 4 = 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,

        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
