// Plain stand-in for the host program's helper that builds search hits; the host can't be had
// here, so each hit is built as a dictionary of the values given, with keys of this file's naming.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MsmsImportExport
{
    /// <summary>
    /// Builds the entries of a search hit; the protein, peptide, modification and sequence match
    /// entries are nested in the hit as dictionaries.
    /// </summary>
    public static class PeptideSearchHitFromImport
    {
        public static IEnumerable<KeyValuePair<string, object>> CreateProteinEntries(string accession,
            string description, double mass, string species, string sequence)
        {
            return new Dictionary<string, object>
            {
                { "Accession", accession },
                { "Description", description },
                { "Mass", mass },
                { "Species", species },
                { "Sequence", sequence }
            };
        }

        /// <summary>
        /// The modifications are read at once, while the reader is still on the record they come from.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> CreatePeptideEntries(string sequence, double mass,
            IEnumerable<IDictionary<string, object>> modifications)
        {
            return new Dictionary<string, object>
            {
                { "Sequence", sequence },
                { "Mass", mass },
                { "Modifications", modifications.ToList() }
            };
        }

        public static IDictionary<string, object> CreateModificationEntry(string name, int position)
        {
            return new Dictionary<string, object> { { "Name", name }, { "Position", position } };
        }

        public static IEnumerable<KeyValuePair<string, object>> CreateSequenceMatchEntries(char previousResidue,
            char nextResidue, int start, int end)
        {
            return new Dictionary<string, object>
            {
                { "PreviousResidue", previousResidue },
                { "NextResidue", nextResidue },
                { "Start", start },
                { "End", end }
            };
        }

        public static IDictionary<string, object> UntitledHit(string runName, string spectrumIdentifier,
            IEnumerable<KeyValuePair<string, object>> protein, IEnumerable<KeyValuePair<string, object>> peptide,
            IEnumerable<KeyValuePair<string, object>> sequenceMatch, double score, TimeSpan retentionTime,
            double mz, int charge)
        {
            return new Dictionary<string, object>
            {
                { "RunName", runName },
                { "SpectrumIdentifier", spectrumIdentifier },
                { "Protein", ToDictionary(protein) },
                { "Peptide", ToDictionary(peptide) },
                { "SequenceMatch", ToDictionary(sequenceMatch) },
                { "Score", score },
                { "RetentionTime", retentionTime },
                { "Mz", mz },
                { "Charge", charge }
            };
        }

        static IDictionary<string, object> ToDictionary(IEnumerable<KeyValuePair<string, object>> entries)
        {
            return entries.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
    }
}
