/*
 * Serializer option enums, each choosing one behaviour, such as null or missing-member handling.
 * Three of them are bit flags that can be combined.
 */
using System;

namespace Newtonsoft.Json
{
    public enum ConstructorHandling
    {
        Default,
        AllowNonPublicDefaultConstructor,
    }

    /// <summary>
    /// IgnoreAndPopulate is Ignore | Populate, value 3, so a flag test for either bit also matches
    /// it.
    /// </summary>
    [Flags]
    public enum DefaultValueHandling
    {
        Include = 0,
        Ignore = 1,
        Populate = 2,
        IgnoreAndPopulate = Ignore | Populate,
    }

    public enum Formatting
    {
        None,
        Indented,
    }

    public enum MemberSerialization
    {
        OptOut,
        OptIn,
    }

    public enum MissingMemberHandling
    {
        Ignore,
        Error,
    }

    public enum NullValueHandling
    {
        Include,
        Ignore,
    }

    public enum ObjectCreationHandling
    {
        Auto,
        Reuse,
        Replace,
    }

    /// <summary>
    /// All is Objects | Arrays, value 3.
    /// </summary>
    [Flags]
    public enum PreserveReferencesHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        All = Objects | Arrays,
    }

    public enum ReferenceLoopHandling
    {
        Error,
        Ignore,
        Serialize,
    }

    public enum Required
    {
        Default,
        AllowNull,
        Always,
    }

    [Flags]
    public enum TypeNameHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        /// <summary>
        /// Auto is bit 4 and is not part of All, which covers only Objects | Arrays (3).
        /// </summary>
        Auto = 4,
        All = Objects | Arrays,
    }
}
