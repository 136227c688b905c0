/*
 * Data contracts for one template's data file, read by DataContractJsonSerializer in getTemplates
 * and turned into winner rows by json2Dwinner. A Template holds entries, and each entry holds its
 * event paths, a market with up to three priced outcomes, and restricted entry numbers. Members
 * such as outcomeDescription, hidden, suspended, decimalPrice and the opponent descriptions are
 * filled but not read by those methods.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
namespace TemplateCall.templates
{
    [DataContract]
    public class Template
    {
        [DataMember]
        public int templateIndex;
        /// <summary>
        /// Must parse with Convert.ToDateTime; its ticks are what marks a template as changed.
        /// </summary>
        [DataMember] 
        public string contentGenerationDateTime;
        [DataMember] 
        public ExportedProgrammeEntries[] exportedProgrammeEntries;
    }
 
    [DataContract] public struct Outcomes
    {
        /// <summary>
        /// Must be 1, 2 or 3; json2Dwinner uses it to pick the slot for price and spread.
        /// </summary>
        [DataMember] public int index;
        [DataMember] public string outcomeDescription;
        [DataMember] public bool hidden;
        [DataMember] public bool suspended;
        [DataMember] public string result;
        [DataMember] public Price price;
    }
    [DataContract] public struct Market
    {
        [DataMember] public string marketDescription;
        [DataMember] public string marketStatus;
        [DataMember] public string marketTypeDescription;
        [DataMember] public int periodId;
        [DataMember] public string periodDescription;
        [DataMember] public string retailSalesCloseDateTime;
        [DataMember] public bool allowSingleBets;
        [DataMember] public bool allowDoubleBets;
        [DataMember] public bool allowCombinationBets;
        [DataMember] public Outcomes[] outcomes;
    }
    [DataContract] public struct Price
    {
        [DataMember] public double decimalPrice;
        [DataMember] public string formattedPrice;
        /// <summary>
        /// json2Dwinner turns "-1.0" into "1-" and treats null or "null" as empty.
        /// </summary>
        [DataMember] public string spread;
    }
    [DataContract] public struct ExportedProgrammeEntries
    {
        /// <summary>
        /// json2Dwinner reads the third element, so fewer than three entries fail the template.
        /// </summary>
        [DataMember] public EventPaths[] eventPaths;
        [DataMember] public int index;
        [DataMember] public string eventStartDateTime;
        [DataMember] public string eventDescription;
        [DataMember] public string eventComments;
        [DataMember] public int homeOpponentId;
        [DataMember] public string homeOpponentDescription;
        [DataMember] public int awayOpponentId;
        [DataMember] public string awayOpponentDescription;
        [DataMember] public Market market;
        [DataMember] public int[] restrictedEntries;
    }
    [DataContract] public struct EventPaths
    {
        [DataMember] public string eventPathDescription;
    }

}
