using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TemplateCall.templateList
{
    /// <summary>
    /// Root of the programme list feed; the JSON root is expected to hold a single "array" member.
    /// </summary>
    [DataContract] public class List1
    {
        [DataMember] public Array[] array;
    }
    [DataContract] public struct Array
    {
        [DataMember] public int gameId;
        [DataMember] public string gameName;
        [DataMember] public string gameExternalReference;
        /// <summary>
        /// Kept as received; nothing reads it.
        /// </summary>
        [DataMember] public string indexingMode;
        [DataMember] public RpmProgrammeTemplates[] rpmProgrammeTemplates;
    }
    /// <summary>
    /// getTemplates fetches a data file only for entries with templateId below 8, and uses only the
    /// first programme of each.
    /// </summary>
    [DataContract] public struct RpmProgrammeTemplates
    {
        [DataMember] public int templateId;
        [DataMember] public int templateIndex;
        [DataMember] public string templateName;
        [DataMember] public string templateShortName;
        /// <summary>
        /// getTemplates reads element 0 unguarded, so an empty array makes the whole run fail.
        /// </summary>
        [DataMember] public RpmProgrammes[] rpmProgrammes;
    }
    [DataContract] public struct RpmProgrammes
    {
        [DataMember] public int rpmProgrammeId;
        [DataMember] public string rpmProgrammeStatus;
        [DataMember] public string openDateTime;
        [DataMember] public string closeDateTime;
        [DataMember] public string externalProgrammeIdentifier;
    }

}
