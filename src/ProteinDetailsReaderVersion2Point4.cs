/*
 * Reads protein details from a report that has separate protein.Accession and protein.Description
 * columns. CreateIfThisVersion checks the header and returns a reader bound to both column indexes
 * only when both are present, otherwise null, so the caller can try another format. CreateProtein
 * copies the two fields of the current row unchanged, with the mass, into the shared protein-entry
 * builder.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MsmsImportExport;
using Nonlinear.Atlanta.CsvParse;

namespace ProteinLynxFinalPeptideMsmsImport
{
    [SuppressMessage("Nonlinear.Tools.FxCop.Rules", "Nld1004:AvoidUninstantiatedClasses",
                                                                          Justification = "It is instantiated")]
    internal class ProteinDetailsReaderVersion2Point4: IProteinDetailsReader
    {
        readonly int accessionColumn;
        readonly int descriptionColumn;

        public static ProteinDetailsReaderVersion2Point4 CreateIfThisVersion(CsvReader reader)
        {
            ProteinDetailsReaderVersion2Point4 versionReader = null;

            int accessionColumn = reader.GetFieldIndex("protein.Accession");
            int descriptionColumn = reader.GetFieldIndex("protein.Description");

            // One column alone is not enough: a header with only the accession column yields null.
            if (accessionColumn > -1 && descriptionColumn > -1)
                versionReader = new ProteinDetailsReaderVersion2Point4(accessionColumn, descriptionColumn);

            return versionReader;
        }
        
        private ProteinDetailsReaderVersion2Point4(int accessionColumn, int descriptionColumn)
        {
            this.accessionColumn = accessionColumn;
            this.descriptionColumn = descriptionColumn;
        }

        public IEnumerable<KeyValuePair<string, object>> CreateProtein(CsvReader reader, double proteinMass)
        {
            return PeptideSearchHitFromImport.CreateProteinEntries(reader[accessionColumn], reader[descriptionColumn], 
                                                                                             proteinMass, null, null);
        }
    }
}
