using System;
using System.Data;
using EyeData;
using TemplateCall;

namespace Example
{
    /// <summary>
    /// Runs getTemplates once against the feed whose base address is the one argument, in the
    /// current folder, and prints the dataset that it returns.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args) {
            NewWinnerTemplates.feedBaseAddress = args[0];
            DWinner dw = new NewWinnerTemplates().getTemplates();
            if (dw == null) {
                Console.WriteLine("Nothing new was saved.");
                return;
            }
            foreach (DataTable table in dw.Tables) {
                foreach (DataRow row in table.Rows) {
                    Console.WriteLine(table.TableName + ": " + String.Join(" | ", row.ItemArray));
                }
            }
        }
    }
}
