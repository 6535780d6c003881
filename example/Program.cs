// Example host: does the host program's part and no more. It finds the import by its MEF contract
// among the assemblies in its own folder, prints its metadata, calls it and prints the hits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;

namespace Example
{
    /// <summary>
    /// Console host that finds imports through MEF and prints the hits they return.
    /// </summary>
    static class Program
    {
        const string ImportContract = "Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2";

        /// <summary>
        /// Returns 1 once an import throws InvalidOperationException, leaving later exports unrun;
        /// otherwise returns 0, also when no export matches the contract.
        /// </summary>
        [STAThread]
        static int Main()
        {
            // The catalog scans the folder the program runs from; disposing the container releases
            // the parts it created.
            using (var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory)))
            {
                // The exports are lazy, so their metadata prints before the part is created, which
                // happens when Value is first read.
                foreach (var import in container.GetExports<Func<IEnumerable<IDictionary<string, object>>>,
                                                                       IDictionary<string, object>>(ImportContract))
                {
                    Console.WriteLine("Title: {0}", import.Metadata["Title"]);
                    Console.WriteLine("Identifier: {0}", import.Metadata["Identifier"]);
                    try
                    {
                        var hits = import.Value();
                        // A null result, not an empty sequence, signals cancellation; later
                        // exports are still tried.
                        if (hits == null)
                        {
                            Console.WriteLine("The import was cancelled.");
                            continue;
                        }
                        var count = 0;
                        // Enumeration stays inside the try, so errors raised while hits are
                        // produced are caught as well.
                        foreach (var hit in hits)
                        {
                            Console.WriteLine("Hit {0}:", ++count);
                            Print(hit, "  ");
                        }
                        Console.WriteLine("{0} hits imported.", count);
                    }
                    catch (InvalidOperationException exception)
                    {
                        Console.WriteLine("Import failed: {0}", exception.Message);
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Prints each entry on a line of its own, nested dictionaries and lists indented below it.
        /// </summary>
        static void Print(IDictionary<string, object> entries, string indent)
        {
            foreach (var entry in entries)
            {
                // Dictionaries are tested before lists because they are enumerable too, as are
                // strings, which the list branch leaves out.
                if (entry.Value is IDictionary<string, object> nested)
                {
                    Console.WriteLine("{0}{1}:", indent, entry.Key);
                    Print(nested, indent + "  ");
                }
                else if (entry.Value is IEnumerable list && !(entry.Value is string))
                {
                    Console.WriteLine("{0}{1}:", indent, entry.Key);
                    // Each item is printed as a dictionary under a dash, two spaces deeper than
                    // the dash.
                    foreach (IDictionary<string, object> item in list)
                    {
                        Console.WriteLine("{0}  -", indent);
                        Print(item, indent + "    ");
                    }
                }
                else
                {
                    // The invariant culture keeps formats fixed, so 582.81 prints with a dot on
                    // any machine.
                    Console.WriteLine("{0}{1}: {2}", indent, entry.Key, Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
