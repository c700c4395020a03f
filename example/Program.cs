/*
 * Runs an import of one template and one data file, then prints each imported order with its Acme
 * extension children and its lines, and finally each record that failed. The static
 * ServerApplication settings are set first, because the keyword lookups and the factory read them.
 * Start, Process and End run in that order: Process only when Start succeeded, End in every case.
 * Their results are joined with + into one outcome.
 */
using System;
using System.Collections;
using System.IO;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ImportEngine;

namespace Sample
{
    /// <summary>
    /// Imports the sample orders and prints them with their lines, then the records that failed.
    /// Arguments, all optional: template path, data file path, keyword file path.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] p_arrArgs)
        {
            string sDataFolder = Path.Combine(AppContext.BaseDirectory, "data");
            string sTemplate = p_arrArgs.Length > 0 ? p_arrArgs[0] : Path.Combine(sDataFolder, "orders-template.xml");
            string sData = p_arrArgs.Length > 1 ? p_arrArgs[1] : Path.Combine(sDataFolder, "orders.txt");
            // Keyword lookups read this path afresh on each call, so it must be set before the
            // import starts.
            ServerApplication.KeywordFilePath = p_arrArgs.Length > 2 ? p_arrArgs[2] : Path.Combine(sDataFolder, "keywords.xml");
            // Matches the namespace of the Acme.OrderExtension children printed below.
            ServerApplication.AgencyName = "Acme";

            IImportEngineInitiator objInitiator = (IImportEngineInitiator)ServerApplication.NewComponent("Welririx.Core.ImportEngine.ImportEngineInitiator", null);
            IComponentCollection objOrders = null;
            ArrayList alErrorRecords = null;
            Result objResult = objInitiator.Start(sTemplate, sData);
            if (objResult.IsSuccess)
                objResult += objInitiator.Process(out objOrders, out alErrorRecords);
            // End's entries join even when Start failed, so its messages are printed too.
            objResult += objInitiator.End();
            if (!objResult.IsSuccess)
            {
                Console.WriteLine("Import failed:" + Environment.NewLine + Converter.ResultToString(objResult));
                return 1;
            }

            foreach (Order objOrder in objOrders)
            {
                Console.WriteLine("Order " + objOrder.Number + ", " + objOrder.Customer + ", " + objOrder.OrderDate.ToString("yyyy-MM-dd"));
                foreach (Acme.OrderExtension objExtension in objOrder.GetAgencyChildren("Acme.OrderExtension"))
                    Console.WriteLine("  sales region " + objExtension.SalesRegion);
                // Lines stays null when no line was set, and the empty list makes the loop skip
                // that order.
                foreach (OrderLine objLine in (IEnumerable)objOrder.Lines ?? new ArrayList())
                    Console.WriteLine("  " + objLine.Quantity + " x " + objLine.Product + " at " + objLine.Price + (objLine.Shipped ? ", shipped" : ""));
            }
            // A record of the two lines H;1 and D;x prints as H;1 | D;x, and each line of the
            // error description is indented two spaces.
            foreach (ImportErrorRecord objError in alErrorRecords)
                Console.WriteLine("Not imported: " + objError.RecordString.Replace(Environment.NewLine, " | ").Trim(' ', '|') + Environment.NewLine + "  " + objError.ErrorDescription.Replace(Environment.NewLine, Environment.NewLine + "  "));
            // Returns 0 even when some records are listed as not imported.
            return 0;
        }
    }
}
