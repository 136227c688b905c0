/*
 * Holds three tables, general, templateUpdate and winner, that are created with the dataset and
 * added to Tables in its constructor. The properties return those same instances, so rows added
 * through a property also appear in Tables and in any XML the dataset writes. Each Add…Row method
 * passes its arguments to Rows.Add by position, so arguments must come in column order. Only
 * templateUpdate has its own row class, which the table builds through GetRowType and
 * NewRowFromBuilder.
 */
using System;
using System.Data;

namespace EyeData
{
    /// <summary>
    /// Typed DataSet written by hand in the designer's shape, with only the members that
    /// NewWinnerTemplates calls.
    /// </summary>
    public class DWinner : DataSet
    {
        /// <summary>
        /// Each table exists for the whole life of the dataset; the properties below never create
        /// or swap tables, they only return these fields.
        /// </summary>
        private generalDataTable tablegeneral = new generalDataTable();
        private templateUpdateDataTable tabletemplateUpdate = new templateUpdateDataTable();
        private winnerDataTable tablewinner = new winnerDataTable();

        public DWinner() {
            // DataSetName becomes the root element of XML written by WriteXml, and each table's
            // rows become elements named after its TableName.
            DataSetName = "DWinner";
            // Because the tables are added here, a new, empty DWinner already has the full schema,
            // so ReadXml into one fills these columns rather than inferring its own.
            Tables.Add(tablegeneral);
            Tables.Add(tabletemplateUpdate);
            Tables.Add(tablewinner);
        }

        public generalDataTable general {
            get { return tablegeneral; }
        }

        public templateUpdateDataTable templateUpdate {
            get { return tabletemplateUpdate; }
        }

        public winnerDataTable winner {
            get { return tablewinner; }
        }

        public class generalDataTable : DataTable
        {
            /// <summary>
            /// The order of these columns fixes the positions that AddgeneralRow fills, and each
            /// value is converted to its column's type, so a value that cannot be converted makes
            /// Rows.Add throw.
            /// </summary>
            public generalDataTable() : base("general") {
                Columns.Add("templateName", typeof(string));
                Columns.Add("ticks", typeof(long));
                Columns.Add("templateId", typeof(int));
                Columns.Add("rpmProgrammeId", typeof(int));
                Columns.Add("openDateTime", typeof(string));
                Columns.Add("closeDateTime", typeof(string));
                Columns.Add("rpmProgrammeStatus", typeof(string));
            }

            /// <summary>
            /// Rows.Add matches values by position, so the parameter order must follow the columns:
            /// ticks goes to the second column and rpmProgrammeStatus to the seventh.
            /// </summary>
            public DataRow AddgeneralRow(string templateName, long ticks, int templateId, int rpmProgrammeId,
                                         string openDateTime, string closeDateTime, string rpmProgrammeStatus) {
                return Rows.Add(templateName, ticks, templateId, rpmProgrammeId, openDateTime, closeDateTime, rpmProgrammeStatus);
            }
        }

        public class templateUpdateDataTable : DataTable
        {
            public templateUpdateDataTable() : base("templateUpdate") {
                Columns.Add("ticks", typeof(long));
            }

            /// <summary>
            /// The cast succeeds only because the two overrides below make this table build
            /// templateUpdateRow objects; without them Rows.Add would return a plain DataRow and
            /// the cast would throw InvalidCastException.
            /// </summary>
            public templateUpdateRow AddtemplateUpdateRow(long ticks) {
                return (templateUpdateRow)Rows.Add(ticks);
            }

            protected override Type GetRowType() {
                return typeof(templateUpdateRow);
            }

            /// <summary>
            /// The table calls this for every new row, including rows created by Rows.Add and by
            /// ReadXml, so every row in this table is a templateUpdateRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new templateUpdateRow(builder);
            }
        }

        public class templateUpdateRow : DataRow
        {
            /// <summary>
            /// Internal, so outside this assembly only the table creates these rows, through
            /// NewRowFromBuilder.
            /// </summary>
            internal templateUpdateRow(DataRowBuilder rb) : base(rb) {
            }

            public long ticks {
                // Unboxing requires the stored value to be a long; the column type guarantees that
                // for any set value, but a DBNull would make this cast throw.
                get { return (long)this["ticks"]; }
            }
        }

        public class winnerDataTable : DataTable
        {
            public winnerDataTable() : base("winner") {
                // These are 35 columns, whose order fixes AddwinnerRow's positions; id and both
                // opponent ids are short, so they cannot hold values outside the short range.
                Columns.Add("id", typeof(short));
                Columns.Add("eventStartDateTime", typeof(string));
                Columns.Add("eventPathDescription", typeof(string));
                Columns.Add("eventDescription", typeof(string));
                Columns.Add("spread1", typeof(string));
                Columns.Add("spread2", typeof(string));
                Columns.Add("spread3", typeof(string));
                Columns.Add("formattedPrice1", typeof(string));
                Columns.Add("formattedPrice2", typeof(string));
                Columns.Add("formattedPrice3", typeof(string));
                Columns.Add("text1", typeof(string));
                Columns.Add("marketTypeDescription", typeof(string));
                Columns.Add("periodDescription", typeof(string));
                Columns.Add("homeOpponentId", typeof(short));
                Columns.Add("awayOpponentId", typeof(short));
                Columns.Add("flag1", typeof(bool));
                Columns.Add("flag2", typeof(bool));
                Columns.Add("flag3", typeof(bool));
                Columns.Add("flag4", typeof(bool));
                Columns.Add("text2", typeof(string));
                Columns.Add("text3", typeof(string));
                Columns.Add("flag5", typeof(bool));
                Columns.Add("text4", typeof(string));
                Columns.Add("number1", typeof(int));
                Columns.Add("allowSingleBets", typeof(string));
                Columns.Add("allowDoubleBets", typeof(string));
                Columns.Add("number2", typeof(int));
                Columns.Add("text5", typeof(string));
                Columns.Add("number3", typeof(int));
                Columns.Add("index", typeof(int));
                Columns.Add("templateIndex", typeof(int));
                Columns.Add("number4", typeof(int));
                Columns.Add("number5", typeof(int));
                Columns.Add("retailSalesCloseDateTime", typeof(string));
                Columns.Add("restrictedEntries", typeof(string));
            }

            /// <summary>
            /// Takes one argument per column, 35 in all, in column order; because Rows.Add matches
            /// only by position, two swapped arguments of the same type, such as a spread and a
            /// price string, go into the wrong columns with no error.
            /// </summary>
            public DataRow AddwinnerRow(short id, string eventStartDateTime, string eventPathDescription, string eventDescription,
                                        string spread1, string spread2, string spread3,
                                        string formattedPrice1, string formattedPrice2, string formattedPrice3, string text1,
                                        string marketTypeDescription, string periodDescription,
                                        short homeOpponentId, short awayOpponentId,
                                        bool flag1, bool flag2, bool flag3,
                                        bool flag4, string text2, string text3,
                                        bool flag5, string text4, int number1, string allowSingleBets, string allowDoubleBets,
                                        int number2, string text5, int number3,
                                        int index, int templateIndex,
                                        int number4, int number5, string retailSalesCloseDateTime, string restrictedEntries) {
                return Rows.Add(id, eventStartDateTime, eventPathDescription, eventDescription,
                                spread1, spread2, spread3,
                                formattedPrice1, formattedPrice2, formattedPrice3, text1,
                                marketTypeDescription, periodDescription,
                                homeOpponentId, awayOpponentId,
                                flag1, flag2, flag3,
                                flag4, text2, text3,
                                flag5, text4, number1, allowSingleBets, allowDoubleBets,
                                number2, text5, number3,
                                index, templateIndex,
                                number4, number5, retailSalesCloseDateTime, restrictedEntries);
            }
        }
    }
}
