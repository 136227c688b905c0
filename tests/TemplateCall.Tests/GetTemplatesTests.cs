using System;
using System.Diagnostics;
using System.IO;
using EyeData;
using TemplateCall;
using Xunit;

namespace TemplateCall.Tests
{
    /// <summary>
    /// getTemplates as the example calls it, on a feed folder written here and read through a
    /// file:// base address, with the current folder moved to a fresh one for each test.
    /// </summary>
    [Collection("NewWinnerTemplates")]
    public class GetTemplatesTests : IDisposable
    {
        const string ListJson = """
            {"array": [
              {"gameId": 1, "gameName": "Toto", "rpmProgrammeTemplates": [
                {"templateId": 1, "templateName": "Toto 16", "rpmProgrammes": [
                  {"rpmProgrammeId": 501, "rpmProgrammeStatus": "Open", "openDateTime": "o1", "closeDateTime": "c1"}]}]},
              {"gameId": 2, "gameName": "Line", "rpmProgrammeTemplates": [
                {"templateId": 3, "templateName": "Winner Line", "rpmProgrammes": [
                  {"rpmProgrammeId": 1001, "rpmProgrammeStatus": "Open", "openDateTime": "o3", "closeDateTime": "c3"}]},
                {"templateId": 9, "templateName": "Winner Line Special", "rpmProgrammes": [
                  {"rpmProgrammeId": 1002, "rpmProgrammeStatus": "Open", "openDateTime": "o9", "closeDateTime": "c9"}]}]}
            ]}
            """;
        readonly string previousFolder = Directory.GetCurrentDirectory();
        readonly string folder = Directory.CreateTempSubdirectory("templatecall").FullName;
        readonly string feed;
        readonly string templateFile;

        public GetTemplatesTests() {
            feed = Path.Combine(folder, "xmls");
            templateFile = Path.Combine(feed, "RPMWinnerLinePresentData_3_1001.json");
            Directory.CreateDirectory(feed);
            Directory.SetCurrentDirectory(folder);
            NewWinnerTemplates.feedBaseAddress = new Uri(feed + "/").AbsoluteUri;
        }

        public void Dispose() {
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Writes the feed with a generation time not used before, so that the dataset saved by an
        /// earlier run never matches it; only template 3 has a data file.
        /// </summary>
        string WriteFeed() {
            string generated = DateTime.Now.AddDays(counter++).ToString("s");
            File.WriteAllText(Path.Combine(feed, "RPMProgrammList_1.json"), ListJson);
            File.WriteAllText(templateFile, Json2DwinnerTests.TemplateJson(generated));
            return generated;
        }
        static int counter;

        [Fact]
        public void NewFeedGivesTheDatasetAndSavesIt() {
            string generated = WriteFeed();

            DWinner dw = new NewWinnerTemplates().getTemplates();

            // Template 9 has no data file, so fetching it would have failed the run.
            Assert.NotNull(dw);
            Assert.Equal(2, dw.general.Rows.Count);
            Assert.Equal(new object[] { "Toto 16", 1, 501, "o1", "c1", "Open" },
                         new[] { dw.general.Rows[0]["templateName"], dw.general.Rows[0]["templateId"], dw.general.Rows[0]["rpmProgrammeId"],
                                 dw.general.Rows[0]["openDateTime"], dw.general.Rows[0]["closeDateTime"], dw.general.Rows[0]["rpmProgrammeStatus"] });
            Assert.Equal(new object[] { "Winner Line", 3, 1001, "o3" },
                         new[] { dw.general.Rows[1]["templateName"], dw.general.Rows[1]["templateId"], dw.general.Rows[1]["rpmProgrammeId"], dw.general.Rows[1]["openDateTime"] });
            Assert.Equal(Convert.ToDateTime(generated).Ticks, ((DWinner.templateUpdateRow)Assert.Single(dw.templateUpdate.Rows)).ticks);
            Assert.Equal(2, dw.winner.Rows.Count);
            DWinner saved = new DWinner();
            saved.ReadXml("machzor561.xml");
            Assert.Equal(2, saved.winner.Rows.Count);
            Assert.Contains("Success", File.ReadAllText("callStat561.txt"));
            // Both feed responses are closed once the run ends, so nothing still holds the files.
            new FileStream(Path.Combine(feed, "RPMProgrammList_1.json"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            new FileStream(templateFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void SameFeedGivesNullAndChangedGenerationTimeGivesNewDataset() {
            WriteFeed();
            Assert.NotNull(new NewWinnerTemplates().getTemplates());
            string saved = File.ReadAllText("machzor561.xml");

            Assert.Null(new NewWinnerTemplates().getTemplates());
            Assert.Equal(saved, File.ReadAllText("machzor561.xml"));

            WriteFeed();
            Assert.NotNull(new NewWinnerTemplates().getTemplates());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{not json")]
        public void MissingOrBrokenTemplateFileGivesNullAndKeepsTheCache(string content) {
            WriteFeed();
            Assert.NotNull(new NewWinnerTemplates().getTemplates());
            string saved = File.ReadAllText("machzor561.xml");
            WriteFeed();
            if (content == null) {
                File.Delete(templateFile);
            } else {
                File.WriteAllText(templateFile, content);
            }

            Assert.Null(new NewWinnerTemplates().getTemplates());

            Assert.Equal(saved, File.ReadAllText("machzor561.xml"));
            Assert.Contains("getTemplate Failed", File.ReadAllText("callStat561.txt"));
        }

        /// <summary>
        /// Only the first instance in a process loads machzor561.xml, so each run of the example is a
        /// process of its own: the second finds the first one's dataset and nothing new.
        /// </summary>
        [Fact]
        public void SecondProcessLoadsTheSavedDatasetAndSavesNothingNew() {
            WriteFeed();
            string example = Path.Combine(AppContext.BaseDirectory, "Example.dll");

            Assert.Contains("winner: 1 | ", RunExample(example));
            Assert.Equal("Nothing new was saved.", RunExample(example).Trim());
        }

        string RunExample(string example) {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            start.ArgumentList.Add(example);
            start.ArgumentList.Add(NewWinnerTemplates.feedBaseAddress);
            using Process process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
