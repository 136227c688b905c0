/*
 * Pulls the current Line programme data from the feed and caches it as a DWinner dataset in
 * machzor561.xml. The first constructed instance loads the saved file into the static dw0.
 * getTemplates then fetches the template list and fetches one data file per qualifying template.
 * json2Dwinner converts each data file into winner rows, and getTemplates adds general and
 * templateUpdate rows. checkNew decides whether the update times differ from dw0, and only a
 * changed result is written back to the file and becomes the new dw0. Two string locks guard this
 * shared state: one for the whole fetch, and one for the file and dw0.
 */
using System;
using System.Data;
using System.Net;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading; 
using TemplateCall.templateList;
using TemplateCall.templates;
using EyeData;
 
namespace TemplateCall
{
    public class NewWinnerTemplates
    {
        /// <summary>
        /// Last dataset loaded from or written to machzor561.xml, shared by all instances; checkNew
        /// compares each new result against it.
        /// </summary>
        static DWinner dw0 = new DWinner();
        /// <summary>
        /// Static, so only the first constructed instance tries to load the file.
        /// </summary>
        static bool firstTime = true;
        static byte[] dwZipped;
        /// <summary>
        /// Base address of the feed, up to and including "xmls/"; both feed addresses are built on it.
        /// </summary>
        public static String feedBaseAddress = "https://affiliates-xml.winner.co.il/xmls/";
        /// <summary>
        /// Both lock objects are string literals, which the language interns, so every instance
        /// locks the same two objects and the locks hold across instances. call561Keeper guards
        /// machzor561.xml and dw0; getTemplateKeeper keeps getTemplates to one run at a time.
        /// </summary>
        String call561Keeper = "call561Keeper";
        String getTemplateKeeper = "getTemplateKeeper";
        public NewWinnerTemplates() {
            if (firstTime) {
                // TryEnter does not wait: if another thread holds the file lock, the load is
                // skipped, yet firstTime is still cleared below, so dw0 stays an empty dataset.
                if (Monitor.TryEnter(call561Keeper)) {
                    try {
                        // A missing or unreadable file is ignored and leaves dw0 empty, so the
                        // first fetch that yields any templateUpdate rows counts as new.
                        dw0.ReadXml("machzor561.xml");
                    } catch (Exception e) { } finally { Monitor.Exit(call561Keeper); }
                } // if (Monitor.TryEnter(keeper))
                firstTime = false;
            } // initial part
        }
        /// <summary>
        /// Returns the new dataset only when the feed differs from dw0. It returns null when
        /// another call is already running, when any fetch or parse fails, when nothing changed, or
        /// when the file lock is busy.
        /// </summary>
        public DWinner getTemplates() {
            if (Monitor.TryEnter(getTemplateKeeper)) {
                try {
                    // CreateText overwrites the log on each call, so the file holds only the
                    // latest run.
                    StreamWriter writer = File.CreateText("callStat561.txt");
                    try {
                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " getTemplatesStarted");
                        WebRequest request = null;
                        Uri theUri = new Uri(feedBaseAddress + "RPMProgrammList_1.json");
                        request = WebRequest.CreateDefault(theUri);
                        using WebResponse response = request.GetResponse();
                        using Stream res = response.GetResponseStream();
                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Calledhttps://affiliatesxml.winner.co.il/xmls/RPMProgrammList_1.json");
                        DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List1));
                        List1 list1 = (List1)ser.ReadObject(res);
                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Called List1");
                        DWinner resDw = new DWinner();
                        // The first general row always describes the first programme of the first
                        // template of the first game in the list, whatever its game name; an empty
                        // array there throws and the call ends with null.
                        resDw.general.AddgeneralRow(list1.array[0].rpmProgrammeTemplates[0].templateName,
                                                    DateTime.Now.Ticks,
                                                    list1.array[0].rpmProgrammeTemplates[0].templateId,
                                                    list1.array[0].rpmProgrammeTemplates[0].rpmProgrammes[0].rpmProgrammeId,
                                                    list1.array[0].rpmProgrammeTemplates[0].rpmProgrammes[0].openDateTime,
                                                    list1.array[0].rpmProgrammeTemplates[0].rpmProgrammes[0].closeDateTime,
                                                    list1.array[0].rpmProgrammeTemplates[0].rpmProgrammes[0].rpmProgrammeStatus);
                        DataContractJsonSerializer ser2 = new DataContractJsonSerializer(typeof(Template));
                        for (int i = 0; i < list1.array.Length; i++) {
                            // Only games named exactly "Line" contribute data files and further
                            // rows.
                            if (list1.array[i].gameName == "Line") {
                                for (int j = 0; j < list1.array[i].rpmProgrammeTemplates.Length; j++) {
                                    try {
                                        // Only templates with id below 8 are fetched and listed in
                                        // general rows; others are skipped but still logged as
                                        // called.
                                        if (list1.array[i].rpmProgrammeTemplates[j].templateId < 8) {
                                            WebRequest request0 = null;
                                            // For example, templateId 4 with programme 1200 gives
                                            // feedBaseAddress +
                                            // "RPMWinnerLinePresentData_4_1200.json"; only the
                                            // first programme of each template is used.
                                            Uri theUri0 = new Uri(feedBaseAddress + "RPMWinnerLinePresentData_"
                                                            + list1.array[i].rpmProgrammeTemplates[j].templateId + "_"
                                                            + list1.array[i].rpmProgrammeTemplates[j].rpmProgrammes[0].rpmProgrammeId + ".json");
                                            request0 = WebRequest.CreateDefault(theUri0);
                                            using WebResponse response0 = request0.GetResponse();
                                            using Stream res0 = response0.GetResponseStream();
                                            Template template = (Template)ser2.ReadObject(res0);
                                            // Convert.ToDateTime parses with the current culture.
                                            // Its ticks go into templateUpdate, one row per
                                            // fetched template in list order, and these are what
                                            // checkNew compares.
                                            DateTime dateTicks = Convert.ToDateTime(template.contentGenerationDateTime);
                                            // json2Dwinner appends this template's winner rows to
                                            // resDw and returns the same object.
                                            resDw = json2Dwinner(resDw, template);
                                            resDw.general.AddgeneralRow(list1.array[i].rpmProgrammeTemplates[j].templateName,
                                                                        DateTime.Now.Ticks,
                                                                        list1.array[i].rpmProgrammeTemplates[j].templateId,
                                                                        list1.array[i].rpmProgrammeTemplates[j].rpmProgrammes[0].rpmProgrammeId,
                                                                        list1.array[i].rpmProgrammeTemplates[j].rpmProgrammes[0].openDateTime,
                                                                        list1.array[i].rpmProgrammeTemplates[j].rpmProgrammes[0].closeDateTime,
                                                                        list1.array[i].rpmProgrammeTemplates[j].rpmProgrammes[0].rpmProgrammeStatus);
                                            resDw.templateUpdate.AddtemplateUpdateRow(dateTicks.Ticks);
                                        } // if < 8
                                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Called https://affiliatesxml-test.winner.co.il/xmls/RPMWinnerLinePresentData_"
                                                            + list1.array[i].rpmProgrammeTemplates[j].templateId + "_"
                                                            + list1.array[i].rpmProgrammeTemplates[j].rpmProgrammes[0].rpmProgrammeId + ".json");
                                    } catch (Exception e) {
                                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " getTemplate Failed: " + e.Message);
                                        // One failed template abandons the whole run; the finally
                                        // blocks still log, close the writer and release the lock.
                                        return null;
                                    } // try..catch
                                } // if templates for
                            } // if game type is line
                        } // for games
                        // Nothing is saved unless the update times differ from dw0.
                        if (checkNew(resDw)) {
                            if (Monitor.TryEnter(call561Keeper)) {
                                try {
                                    // The file is written before dw0 is replaced, so a failed
                                    // write leaves dw0 on the earlier data and the next call sees
                                    // the change again.
                                    resDw.WriteXml("machzor561.xml", XmlWriteMode.IgnoreSchema);
                                    writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Success");
                                    dw0 = resDw;
                                    return resDw;
                                } catch (Exception e) {
                                    writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Zipped Failed: " + e.Message);
                                    return null;
                                } finally {
                                    // Runs on both success and failure, after the return value has
                                    // been set.
                                    writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Zipped");
                                    Monitor.Exit(call561Keeper);
                                }
                            } // if Monitor.TryEnter
                        } else {
                            // No change: nothing is written and dw0 is kept.
                            return null;
                        } // if checkNew
                    } catch (Exception e) {
                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " getTemplate Failed: " + e.Message);
                    } finally {
                        writer.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " Finnished");
                        writer.Flush();
                        writer.Close();
                    } // try..catch.finally
                } catch { } finally { Monitor.Exit(getTemplateKeeper); }
            } // if (Monitor)
            // Reached when either lock was busy or when the outer catch has logged an exception.
            return null;
        }
        /// <summary>
        /// Returns true when the number of templateUpdate rows differs, or when any pair at the
        /// same position has different ticks. For example, stored [a, b] against new [a, c] is new,
        /// while equal lists in the same order are not. Because order matters, the same times in a
        /// different order also count as new.
        /// </summary>
        private bool checkNew(DWinner dw) {
            // dw0 is created at field initialisation and reassigned only to non-null datasets, so
            // this test never passes.
            if (dw0 == null) {
                return true;
            }
            if (dw.templateUpdate.Rows.Count != dw0.templateUpdate.Rows.Count) {
                return true;
            } // if
            for (int i = 0; i < dw.templateUpdate.Rows.Count;i++ ) {
                if (((DWinner.templateUpdateRow)dw.templateUpdate.Rows[i]).ticks != ((DWinner.templateUpdateRow)dw0.templateUpdate.Rows[i]).ticks) {
                    return true;
                } // if
            } // for
            return false;
        }
        /// <summary>
        /// Builds rows in a scratch dataset and copies them into dw, the caller's accumulating
        /// dataset.
        /// </summary>
        public DWinner json2Dwinner(DWinner dw, Template template) {
            // A scratch dataset is used so row numbers start at 1 for each template; its rows are
            // then copied into dw.
            DWinner resDw = new DWinner();
            for (int i = 0; i < template.exportedProgrammeEntries.Length; i++) {
                // restrictedEntries are joined with a trailing comma, so [4, 7] becomes "4,7,";
                // null gives an empty string.
                string restList = "";
                if (template.exportedProgrammeEntries[i].restrictedEntries != null) {
                    for (int rl = 0; rl < template.exportedProgrammeEntries[i].restrictedEntries.Length; rl++) {
                        restList = restList + template.exportedProgrammeEntries[i].restrictedEntries[rl] + ",";
                    } // for
                }
                string singleBets = "";
                if (template.exportedProgrammeEntries[i].market.allowSingleBets) {
                    singleBets = "S";
                }
                string doubleBets = "";
                if (template.exportedProgrammeEntries[i].market.allowDoubleBets) {
                    doubleBets = "D";
                }
                // Three slots filled by outcome index 1 to 3; an index outside that range throws,
                // which getTemplates treats as a failed template.
                string[] pr = new string[3];
                string[] sp = new string[3];
                for (int j = 0; j < template.exportedProgrammeEntries[i].market.outcomes.Length; j++) {
                    pr[template.exportedProgrammeEntries[i].market.outcomes[j].index - 1] = template.exportedProgrammeEntries[i].market.outcomes[j].price.formattedPrice;
                    sp[template.exportedProgrammeEntries[i].market.outcomes[j].index - 1] = template.exportedProgrammeEntries[i].market.outcomes[j].price.spread ?? "";
                }
                // Missing or empty prices become "1.00". Spreads that are null or the text "null"
                // become empty. Otherwise a trailing ".0" is cut and a leading minus moves to the
                // end, so "-2.0" becomes "-2" and then "2-", while "1.5" stays as it is.
                for (int pri = 0; pri < 3; pri++) {
                    if (pr[pri] == null) {
                        pr[pri] = "1.00";
                    }
                    if (pr[pri] == "") {
                        pr[pri] = "1.00";
                    }
                    if (sp[pri] == null || sp[pri] == "null") {
                        sp[pri] = "";
                    } else {
                        if (sp[pri].EndsWith(".0")) {
                            sp[pri] = sp[pri].Substring(0, sp[pri].IndexOf('.'));
                        }
                        if (sp[pri].StartsWith("-")) {
                            sp[pri] = sp[pri].Substring(1) + "-";
                        }
                    }
                }
                // The first value is the row number within this template, starting at 1.
                // eventPaths must hold at least three entries, since the third description is
                // used.
                resDw.winner.AddwinnerRow((short)(resDw.winner.Rows.Count + 1),
                                    template.exportedProgrammeEntries[i].eventStartDateTime,
                                    template.exportedProgrammeEntries[i].eventPaths[2].eventPathDescription,
                                    template.exportedProgrammeEntries[i].eventDescription,
                                    sp[0],
                                    sp[1],
                                    sp[2],
                                    pr[0],
                                    pr[1],
                                    pr[2], "",
                                    template.exportedProgrammeEntries[i].market.marketTypeDescription,
                                    template.exportedProgrammeEntries[i].market.periodDescription,
                                    (short)template.exportedProgrammeEntries[i].homeOpponentId,
                                    (short)template.exportedProgrammeEntries[i].awayOpponentId,
                                    false, false, false,
                                    false, "א", "",
                                    false, "", 0, singleBets, doubleBets,
                                    -1, "", 1,
                                    template.exportedProgrammeEntries[i].index,
                                    template.templateIndex,
                                    0, 0, template.exportedProgrammeEntries[i].market.retailSalesCloseDateTime, restList
                                    );


            } // for exportedProgrammeEntries
            // Rows are copied by their value arrays, which relies on dw.winner having the same
            // columns in the same order as the scratch table.
            DataRow[] dr = resDw.winner.Select("id>0");
            for (int i = 0; i <  dr.Length; i++) {
                dw.winner.Rows.Add(dr[i].ItemArray);
            }
            return dw;
        } // json2Dwinner
    }
}
