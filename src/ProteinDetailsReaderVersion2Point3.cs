/*
 * Reads protein details from a report whose single protein.name column holds the accession, then a
 * space, then the description. CreateIfThisVersion checks the header for that column and returns a
 * reader bound to its index, or null when the column is absent. CreateProtein then splits the
 * current row's value at the first space and passes both parts, with the mass, to the shared
 * protein-entry builder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MsmsImportExport;
using Nonlinear.Atlanta.CsvParse;

namespace ProteinLynxFinalPeptideMsmsImport
{
    [SuppressMessage("Nonlinear.Tools.FxCop.Rules", "Nld1004:AvoidUninstantiatedClasses",
                                                                          Justification = "It is instantiated")]
    internal class ProteinDetailsReaderVersion2Point3: IProteinDetailsReader
    {
        readonly int proteinColumn;

        public static ProteinDetailsReaderVersion2Point3 CreateIfThisVersion(CsvReader reader)
        {
            ProteinDetailsReaderVersion2Point3 versionReader = null;

            int proteinColumn = reader.GetFieldIndex("protein.name");

            if (proteinColumn > -1)
                versionReader = new ProteinDetailsReaderVersion2Point3(proteinColumn);

            return versionReader;
        }
        
        private ProteinDetailsReaderVersion2Point3(int proteinColumn)
        {
            this.proteinColumn = proteinColumn;
        }

        public IEnumerable<KeyValuePair<string, object>> CreateProtein(CsvReader reader, double proteinMass)
        {
            var proteinNames = reader[proteinColumn];

            string accessions = proteinNames;
            string description = string.Empty;

            int spaceIndex = proteinNames.IndexOf(" ", StringComparison.Ordinal);
            // With no space, or a space at index 0 or 1, the whole value stays the accession and
            // the description stays empty; for example, "P12345 Serum albumin" splits at index 6
            // into "P12345" and "Serum albumin".
            if (spaceIndex > 1)
            {
                accessions = proteinNames.Substring(0, spaceIndex).Trim();
                description = proteinNames.Substring(spaceIndex, proteinNames.Length - spaceIndex).Trim();
            }

            return PeptideSearchHitFromImport.CreateProteinEntries(accessions, description, proteinMass, null, null);
        }
    }
}
