/*
 * Checks json2Dwinner on a parsed Line template added to a dataset that already holds one winner
 * row. The test asserts that the rows are appended to that same dataset. It also checks how entry
 * fields are mapped: the last event path, prices ordered by outcome index, spreads and betting
 * flags rewritten, and restricted entries joined. The shared collection keeps these tests from
 * running alongside GetTemplatesTests, which changes the process's current folder and the static
 * feedBaseAddress.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using EyeData;
using TemplateCall;
using TemplateCall.templates;
using Xunit;

namespace TemplateCall.Tests
{
    [Collection("NewWinnerTemplates")]
    public class Json2DwinnerTests
    {
        /// <summary>
        /// A Line template of two entries: the first with every outcome, negative, whole and "null"
        /// spreads and restricted entries; the second with an empty and a missing price and no
        /// spreads or restricted entries.
        /// </summary>
        public static string TemplateJson(string contentGenerationDateTime) {
            // The time is put in by plain text replacement, so the caller's string ends up inside
            // a JSON string literal as it stands.
            return """
            {"templateIndex": 3, "contentGenerationDateTime": "GENERATED",
             "exportedProgrammeEntries": [
              {"index": 1, "eventStartDateTime": "2026-12-14T18:00:00",
               "eventPaths": [{"eventPathDescription": "Football"}, {"eventPathDescription": "England"},
                              {"eventPathDescription": "Premier League"}],
               "eventDescription": "Arsenal - Chelsea", "homeOpponentId": 11, "awayOpponentId": 12,
               "market": {"marketTypeDescription": "1X2", "periodDescription": "Full time",
                          "retailSalesCloseDateTime": "2026-12-14T17:55:00",
                          "allowSingleBets": true, "allowDoubleBets": false,
                          "outcomes": [{"index": 3, "price": {"formattedPrice": "3.10", "spread": "null"}},
                                       {"index": 1, "price": {"formattedPrice": "1.85", "spread": "-1.5"}},
                                       {"index": 2, "price": {"formattedPrice": "2.90", "spread": "2.0"}}]},
               "restrictedEntries": [4, 7]},
              {"index": 2, "eventStartDateTime": "2026-12-14T20:00:00",
               "eventPaths": [{"eventPathDescription": "Football"}, {"eventPathDescription": "Spain"},
                              {"eventPathDescription": "La Liga"}],
               "eventDescription": "Sevilla - Betis", "homeOpponentId": 21, "awayOpponentId": 22,
               "market": {"marketTypeDescription": "1X2", "periodDescription": "Full time",
                          "retailSalesCloseDateTime": "2026-12-14T19:55:00",
                          "allowSingleBets": false, "allowDoubleBets": true,
                          "outcomes": [{"index": 1, "price": {"formattedPrice": "2.20"}},
                                       {"index": 2, "price": {"formattedPrice": ""}}]}}
             ]}
            """.Replace("GENERATED", contentGenerationDateTime);
        }

        [Fact]
        public void AppendsOneRowPerEntryAfterTheRowsAlreadyThere() {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Template));
            // DataContractJsonSerializer fills Template from the JSON member names, so this
            // exercises the same contract the feed files rely on.
            Template template = (Template)ser.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(TemplateJson("2026-12-13T10:00:00"))));
            DWinner dw = new DWinner();
            // This earlier row shows that json2Dwinner adds rows to the dataset it is given and
            // keeps the rows already there.
            dw.winner.AddwinnerRow(1, "", "", "earlier", "", "", "", "1.00", "1.00", "1.00", "", "", "", 0, 0,
                                   false, false, false, false, "", "", false, "", 0, "", "", -1, "", 1, 1, 1, 0, 0, "", "");

            DWinner res = new NewWinnerTemplates().json2Dwinner(dw, template);

            Assert.Same(dw, res);
            Assert.Equal(3, res.winner.Rows.Count);
            Assert.Equal("earlier", res.winner.Rows[0]["eventDescription"]);
            var first = res.winner.Rows[1];
            Assert.Equal((short)1, first["id"]);
            Assert.Equal("Premier League", first["eventPathDescription"]);
            Assert.Equal("Arsenal - Chelsea", first["eventDescription"]);
            // The outcomes are listed as indexes 3, 1, 2, but the prices come out as 1.85, 2.90,
            // 3.10, so each outcome index picks its price column.
            Assert.Equal(new object[] { "1.85", "2.90", "3.10" }, new[] { first["formattedPrice1"], first["formattedPrice2"], first["formattedPrice3"] });
            // Spread "-1.5" gives "1.5-", with the sign moved to the end; "2.0" gives "2"; the
            // literal text "null" gives an empty string.
            Assert.Equal(new object[] { "1.5-", "2", "" }, new[] { first["spread1"], first["spread2"], first["spread3"] });
            // allowSingleBets true gives "S", and allowDoubleBets false gives an empty string.
            Assert.Equal("S", first["allowSingleBets"]);
            Assert.Equal("", first["allowDoubleBets"]);
            // Restricted entries [4, 7] are joined with a comma after each one, trailing comma
            // included.
            Assert.Equal("4,7,", first["restrictedEntries"]);
            Assert.Equal((short)11, first["homeOpponentId"]);
            Assert.Equal(3, first["templateIndex"]);
            var second = res.winner.Rows[2];
            Assert.Equal((short)2, second["id"]);
            Assert.Equal("La Liga", second["eventPathDescription"]);
            // Outcome 2's empty price and the missing outcome 3 both give "1.00".
            Assert.Equal(new object[] { "2.20", "1.00", "1.00" }, new[] { second["formattedPrice1"], second["formattedPrice2"], second["formattedPrice3"] });
            Assert.Equal(new object[] { "", "", "" }, new[] { second["spread1"], second["spread2"], second["spread3"] });
            Assert.Equal("", second["allowSingleBets"]);
            Assert.Equal("D", second["allowDoubleBets"]);
            // An entry without restrictedEntries gives an empty string.
            Assert.Equal("", second["restrictedEntries"]);
        }
    }
}
