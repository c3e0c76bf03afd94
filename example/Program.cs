/*
 * Runs each of three libraries once against the loyalty server named on the command line. It logs
 * through LogWrapper, writes three event log entries under source BackendExample, then lists the
 * server's combos and prices the first one. One combo client serves both calls. Pricing takes the
 * combo's SourceActionId, one of its sizes and a filled group list, all from GetCombos' result.
 * Exit codes are 2 for wrong arguments, 1 when no combos come back, and 0 after a price is
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Integration.Combo;
using Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice;
using Brarovo.Front.Api.Integration.Combo.Rest.Update;
using EventLogWritter;
using NLog;

namespace Example
{
    /// <summary>
    /// Uses the three libraries once each. Run it from its output folder, where NLog.cfg lies.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: mono Example.exe <loyalty server address> <user name> <password>");
                return 2;
            }

            // LogWrapper starts itself from ./NLog.cfg on first use.
            LogWrapper.DiagnosticsMode = true;
            LogWrapper.Debug("Example started");
            LogWrapper.Info("Loyalty server: " + args[0]);
            LogWrapper.Exception(new InvalidOperationException("An example exception"));
            LogWrapper.CutMassLogFile(10);
            LogWrapper.ClearExpireDays(30);
            Console.WriteLine("LogWrapper enabled: " + LogWrapper.Enable);

            var writter = new EventViewerLogWritter("BackendExample", "BackendExampleLog");
            writter.WriteInfo("Example information entry");
            writter.WriteWarning("Example warning entry");
            writter.WriteError("Example error entry");
            Console.WriteLine("Wrote three entries to the event log BackendExampleLog");

            var client = new ComboSpecificationClient(new Uri(args[0]), args[1], args[2], LogManager.GetLogger("Combo"));
            var combos = client.GetCombos();
            foreach (var combo in combos)
            {
                Console.WriteLine("Combo " + combo.Name + " (" + combo.SourceActionId + "), sizes " + string.Join(", ", combo.ComboSizes)
                    + ", groups " + string.Join(", ", combo.Groups.Select(g => g.Name)));
            }
            if (combos.Count == 0)
            {
                Console.WriteLine("No combos");
                return 1;
            }

            var first = combos[0];
            // Fills every group with one item: the group's first product, in that product's own
            // size. This needs each group to hold at least one product.
            var groups = first.Groups
                .Select(g => new ComboGroupInfo(g.Id, new List<ComboOrderItem>
                {
                    new ComboOrderItem { Id = Guid.NewGuid(), ProductCode = g.Products[0].Code, Size = g.Products[0].Size, Amount = 1 }
                }))
                .ToList();
            // Prices the combo in the first size it lists.
            var price = client.CheckComboRequest(first.SourceActionId, first.ComboSizes[0], groups);
            Console.WriteLine("Price of " + first.Name + " in size " + first.ComboSizes[0] + ": " + price);
            return 0;
        }
    }
}
