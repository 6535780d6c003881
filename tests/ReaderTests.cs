/*
 * Drives the final peptide report reader over in-memory CSV text and checks the hit dictionaries
 * it builds: column mapping, the two header layouts the tests call 23 and 24, run names taken from
 * the file name, modification positions, and the InvalidOperationException messages for missing
 * columns, bad numbers and short records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ProteinLynxFinalPeptideMsmsImport.Properties;
using Xunit;

namespace ProteinLynxFinalPeptideMsmsImport.Tests
{
    public class ReaderTests
    {
        /// <summary>
        /// Ten columns in the layout the tests call 24; each row below gives a field for every
        /// column.
        /// </summary>
        const string Header = "protein.Accession,protein.Description,protein.avgMass,peptide.seq,peptide.mhp," +
                              "peptide.modification,peptide.score,precursor.retT,precursor.z,precursor.mz\n";

        /// <summary>
        /// Collects hits until ReadNextHit returns false; the default file name yields the run name
        /// Run1.
        /// </summary>
        static List<IDictionary<string, object>> Read(string report, string fileName = "Run1_IA_final_peptide.csv")
        {
            var hits = new List<IDictionary<string, object>>();
            using (var reader = new ProteinLynxFinalPeptideReader(fileName, new MemoryStream(Encoding.UTF8.GetBytes(report))))
            {
                while (reader.ReadNextHit())
                {
                    hits.Add(reader.CurrentHit());
                }
            }
            return hits;
        }

        static IDictionary<string, object> Part(IDictionary<string, object> hit, string name)
        {
            return (IDictionary<string, object>)hit[name];
        }

        [Fact]
        public void ReadsEveryRowOfA24Report()
        {
            var hits = Read(Header +
                            "P02769,Serum albumin,69293.4,LVNELTEFAK,1164.6135,,7.25,23.45,2,582.81\n" +
                            "P00761,Trypsin,24409.5,VATVSLPR,842.5094,,5.5,12.5,1,842.51\n");

            Assert.Equal(2, hits.Count);
            var hit = hits[0];
            Assert.Equal("Run1", hit["RunName"]);
            Assert.Equal("P02769", Part(hit, "Protein")["Accession"]);
            Assert.Equal("Serum albumin", Part(hit, "Protein")["Description"]);
            Assert.Equal(69293.4, Part(hit, "Protein")["Mass"]);
            Assert.Equal("LVNELTEFAK", Part(hit, "Peptide")["Sequence"]);
            // The expected mass is the mhp column, 1164.6135, less 1.00727646688, compared to nine
            // decimal places.
            Assert.Equal(1163.60622353312, (double)Part(hit, "Peptide")["Mass"], 9);
            // An empty modification field gives an empty list, not a missing entry.
            Assert.Empty((IEnumerable<IDictionary<string, object>>)Part(hit, "Peptide")["Modifications"]);
            Assert.Equal(7.25, hit["Score"]);
            // The test expects retT in minutes: 23.45 times 60 is 1407 seconds.
            Assert.Equal(TimeSpan.FromSeconds(1407), hit["RetentionTime"]);
            Assert.Equal(582.81, hit["Mz"]);
            Assert.Equal(2, hit["Charge"]);
            Assert.Equal("P00761", Part(hits[1], "Protein")["Accession"]);
            Assert.Equal(1, hits[1]["Charge"]);
        }

        /// <summary>
        /// With a single protein.name column the name is split into accession and description; in
        /// the second case the whole name stays the accession and the description is empty.
        /// </summary>
        [Theory]
        [InlineData("P02769 Serum albumin precursor", "P02769", "Serum albumin precursor")]
        [InlineData("P Serum albumin", "P Serum albumin", "")]
        public void Splits23ProteinNameAtFirstSpacePastSecondCharacter(string name, string accession, string description)
        {
            var hit = Read("protein.name,protein.avgMass,peptide.seq,peptide.mhp,peptide.modification," +
                           "peptide.score,precursor.retT,precursor.z,precursor.mz\n" +
                           "\"" + name + "\",69293.4,LVNELTEFAK,1164.6135,,7.25,23.45,2,582.81\n")[0];

            Assert.Equal(accession, Part(hit, "Protein")["Accession"]);
            Assert.Equal(description, Part(hit, "Protein")["Description"]);
        }

        [Fact]
        public void ReadsHeaderWithBothLayoutsAs24()
        {
            // The row carries protein.name and protein.Accession both; the expected P02769 comes
            // from the accession column, not from the name Q1 Other.
            var hit = Read("protein.name," + Header + "Q1 Other,P02769,Serum albumin,1,AK,2,,1,1,1,1\n")[0];

            Assert.Equal("P02769", Part(hit, "Protein")["Accession"]);
        }

        /// <summary>
        /// Folder and extension are dropped and the name is cut before its last _IA, so Run1_IA_x
        /// remains; with no _IA only the extension goes.
        /// </summary>
        [Theory]
        [InlineData("/data/Run1_IA_x_IA_final_peptide.csv", "Run1_IA_x")]
        [InlineData("Run1.csv", "Run1")]
        public void CutsRunNameBeforeLastIterativeAnalysisMark(string fileName, string runName)
        {
            Assert.Equal(runName, Read(Header + "P1,D,1,AK,2,,1,1,1,1\n", fileName)[0]["RunName"]);
        }

        [Fact]
        public void ShiftsModificationPositionsDownAndDropsCTerminal()
        {
            // On CAK, the N-TERM entry at 0 becomes -1, Carbamidomethyl C at 1 becomes 0, and the
            // C-TERM entry is left out.
            var hit = Read(Header + "P1,D,1,CAK,2,Acetyl N-TERM(0);Carbamidomethyl C(1);Amidation C-TERM(4),1,1,1,1\n")[0];

            // The cast requires the modifications to be stored as a List.
            var modifications = (List<IDictionary<string, object>>)Part(hit, "Peptide")["Modifications"];
            Assert.Equal(2, modifications.Count);
            Assert.Equal("Acetyl N-TERM", modifications[0]["Name"]);
            Assert.Equal(-1, modifications[0]["Position"]);
            Assert.Equal("Carbamidomethyl C", modifications[1]["Name"]);
            Assert.Equal(0, modifications[1]["Position"]);
        }

        [Fact]
        public void RefusesReportWithoutProteinColumns()
        {
            // The header has mass and sequence columns but neither a protein name nor an accession
            // column.
            var error = Assert.Throws<InvalidOperationException>(() => Read("protein.avgMass,peptide.seq\n1,AK\n"));
            Assert.Equal(Resources.ProteinDetailsInformationNotFound, error.Message);
        }

        [Fact]
        public void RefusesReportWithoutRequiredColumn()
        {
            var error = Assert.Throws<InvalidOperationException>(() => Read(Header.Replace(",precursor.mz", "")));
            Assert.Equal(string.Format(Resources.CouldNotFindRequiredFieldFormat, "precursor.mz"), error.Message);
        }

        /// <summary>
        /// A word in the score column gives the format error; a modification position beyond the
        /// range of int gives the overflow error.
        /// </summary>
        [Theory]
        [InlineData("P1,D,1,AK,2,,high,1,1,1\n", nameof(Resources.InvalidNumericFormat))]
        [InlineData("P1,D,1,AK,2,Oxidation M(99999999999),1,1,1,1\n", nameof(Resources.NumericOverflow))]
        public void RefusesBadNumber(string row, string message)
        {
            var error = Assert.Throws<InvalidOperationException>(() => Read(Header + row));
            Assert.Equal(Resources.ResourceManager.GetString(message), error.Message);
        }

        [Fact]
        public void RefusesRecordShorterThanHeader()
        {
            // Four fields against a ten-column header; the reader's error is wrapped, and its
            // message is set into the ErrorParsingFileFormat text.
            var error = Assert.Throws<InvalidOperationException>(() => Read(Header + "P1,D,1,AK\n"));
            Assert.Equal(string.Format(Resources.ErrorParsingFileFormat, error.InnerException.Message), error.Message);
        }
    }
}
