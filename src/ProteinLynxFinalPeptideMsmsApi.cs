/*
 * Exposes a composition export that asks the user for one or more report files and returns their
 * hits as dictionaries. ImportHits shows a multi-select file dialog and returns null on cancel.
 * Import opens each chosen file for reading, wraps it in a ProteinLynxFinalPeptideReader and
 * appends one dictionary per record, in file order.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using MsmsImportExport;

namespace ProteinLynxFinalPeptideMsmsImport
{
    public static class ProteinLynxFinalPeptideMsmsApi
    {
        /// <summary>
        /// Imports MSMS search results.
        /// </summary>
        /// <returns>A collection of dictionaries that store the search hits.</returns>
        [Export("Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2")]
        [ExportMetadata("Title", "PLGS v2.3 (final peptide report)")]
        [ExportMetadata("Identifier", "ProteinLynxFinalPeptide")]
        public static IEnumerable<IDictionary<string, object>> ImportHits()
        {
            var openDialog = new OpenFileDialog
            {
                Filter = "ProteinLynx final peptide report (*final_peptide.csv)|*final_peptide.csv" +
                         "|Comma separated lists (*.csv)|*.csv" +
                         "|All files (*.*)|*.*",
                Multiselect = true,
                SupportMultiDottedExtensions = true,
                Title = Properties.Resources.ImportSearchResults
            };

            if (openDialog.ShowDialog() != DialogResult.OK)
            {
                // Cancelling yields null rather than an empty collection, so callers must check
                // for null.
                return null;
            }
            return Import(openDialog.FileNames);
        }

        static IEnumerable<IDictionary<string, object>> Import(IEnumerable<string> files)
        {
            // All files are read eagerly into one list, so an exception from any file ends the
            // import with no hits returned, even from files read earlier.
            var ret = new List<IDictionary<string, object>>();

            foreach (var file in files)
            {
                // FileShare.Read lets other processes read the file, but not write it, while it is
                // open.
                using (var stream = new System.IO.FileInfo(file).Open(System.IO.FileMode.Open,
                                                                    System.IO.FileAccess.Read,
                                                                    System.IO.FileShare.Read))
                {
                    using (var protLynxReader = new ProteinLynxFinalPeptideReader(file, stream))
                    {
                        while (protLynxReader.ReadNextHit())
                        {
                            ret.Add(protLynxReader.CurrentHit());
                        }
                    }
                }
            }
            return ret;
        }
    }
}
