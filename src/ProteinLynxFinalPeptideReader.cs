using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using MsmsImportExport;
using Nonlinear.Atlanta.CsvParse;

namespace ProteinLynxFinalPeptideMsmsImport
{
    /// <summary>
    /// Imports MSMS search hits from a ProteinLynx final peptide report file.
    /// </summary>
    /// <remarks>This Import was developed based on the following file format
    /// ProteinLynx Version 2.3x</remarks>
    public sealed class ProteinLynxFinalPeptideReader : IDisposable
    {
        readonly CsvReader reader;

        readonly int proteinMassColumn;
        readonly int peptideMassColumn;
        readonly int peptideModificationColumn;
        readonly int peptideSequenceColumn;
        readonly int peptideScoreColumn;
        readonly int precursorRTColumn;
        readonly int precursorZColumn;
        readonly int precursorMzColumn;

        readonly string runName;
        readonly IProteinDetailsReader proteinDetailsReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProteinLynxFinalPeptideReader"/> class.
        /// </summary>
        /// <param name="sourceFileName">The file from where the stream come from.</param>
        /// <param name="stream">The stream to read.</param>
        public ProteinLynxFinalPeptideReader(string sourceFileName, Stream stream)
        {
            // The run name is the file name without extension, cut before the last "_IA_" if
            // present; for example "Sample1_IA_final_peptide.csv" gives "Sample1".
            runName = Path.GetFileNameWithoutExtension(sourceFileName);
            int iterAnalIndex = runName.LastIndexOf("_IA_", StringComparison.OrdinalIgnoreCase);

            if (iterAnalIndex > -1)
            {
                runName = runName.Substring(0, iterAnalIndex);
            }

            // The second argument tells the reader the first line holds headers, which the column
            // lookups below depend on.
            reader = new CsvReader(new StreamReader(stream), true)
                   {
                       MissingFieldAction = MissingFieldAction.ParseError,
                       DefaultParseErrorAction = ParseErrorAction.RaiseEvent
                   };

            try
            {
                // the following 2 lines are on purpose not moved up above this try block as it would be hard to 
                // trace back the exception thrown after the fact that the ParseError is on purpose thrown if 
                // required headers are missing.
                reader.ParseError += reader_ParseError;
                // The 2.4 layout is tried before the 2.3 one, so a file with both sets of protein
                // columns is read as 2.4.
                proteinDetailsReader = CreateProteinDetailsReader(reader);

                if (proteinDetailsReader == null)
                    throw new InvalidOperationException(Properties.Resources.ProteinDetailsInformationNotFound);

                // Every column looked up here is required; a missing header throws, and the catch
                // below disposes the reader before rethrowing.
                proteinMassColumn = FindColumnIndex("protein.avgMass");
                peptideModificationColumn = FindColumnIndex("peptide.modification");
                peptideMassColumn = FindColumnIndex("peptide.mhp");
                peptideSequenceColumn = FindColumnIndex("peptide.seq");
                peptideScoreColumn  = FindColumnIndex("peptide.score");
                precursorRTColumn = FindColumnIndex("precursor.retT");
                precursorZColumn = FindColumnIndex("precursor.z");
                precursorMzColumn = FindColumnIndex("precursor.mz");
            }
            catch (Exception)
            {
                // Care to clean up reader not needed when the ctor is complete
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns null when neither known protein layout matches the header.
        /// </summary>
        static IProteinDetailsReader CreateProteinDetailsReader(CsvReader reader)
        {
            IProteinDetailsReader protDetailsReader = ProteinDetailsReaderVersion2Point4.CreateIfThisVersion(reader);
            if (protDetailsReader == null)
                protDetailsReader = ProteinDetailsReaderVersion2Point3.CreateIfThisVersion(reader);

            return protDetailsReader;
        }

        /// <summary>
        /// Try to read the next hit.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if there are more hits to process; <c>false</c> if there
        ///   are no more hits.
        /// </returns>
        public bool ReadNextHit()
        {
            // Parse errors raised while reading a record surface as InvalidOperationException
            // through the ParseError handler.
            return reader.ReadNextRecord();
        }

        /// <summary>
        /// Returns a dictionary representing the search hits.
        /// </summary>
        /// <returns>A dictionary of hit properties.</returns>
        public IDictionary<string, object> CurrentHit()
        {
            return ReadHit();
        }

        /// <summary>
        /// All numbers are parsed with the invariant culture, so a decimal point is expected
        /// whatever the user's locale.
        /// </summary>
        IDictionary<string, object> ReadHit()
        {
            try
            {
                var proteinMass = Convert.ToDouble(reader[proteinMassColumn],
                                                                      CultureInfo.InvariantCulture);
                var protein = proteinDetailsReader.CreateProtein(reader, proteinMass);

                var score = Convert.ToDouble(reader[peptideScoreColumn],
                                                                      CultureInfo.InvariantCulture);
                var precursorRetentionTime =
                    TimeSpan.FromMinutes(Convert.ToDouble(reader[precursorRTColumn], CultureInfo.InvariantCulture));
                var precursorMz = Convert.ToDouble(reader[precursorMzColumn],
                                                                        CultureInfo.InvariantCulture);
                var chargeState = Convert.ToInt32(reader[precursorZColumn],
                                                                        CultureInfo.InvariantCulture);

                var peptide = ReadPeptide();
                // The report gives no flanking residues or positions, so blank characters and
                // zeros are passed.
                var matches = PeptideSearchHitFromImport.CreateSequenceMatchEntries(' ',' ',0,0);

                return PeptideSearchHitFromImport.UntitledHit(runName, null,
                                                             protein, peptide, matches,
                                                             score, precursorRetentionTime, precursorMz, chargeState);
            }
            catch (FormatException exception)
            {
                throw new InvalidOperationException(Properties.Resources.InvalidNumericFormat, exception);
            }
            catch (OverflowException exception)
            {
                throw new InvalidOperationException(Properties.Resources.NumericOverflow, exception);
            }
        }

        IEnumerable<KeyValuePair<string,object>> ReadPeptide()
        {
            var sequence = reader[peptideSequenceColumn];
            // The column holds the singly protonated mass, so one proton mass is subtracted to get
            // the neutral mass; for example 1001.00727646688 becomes 1000.0.
            var peptideMass = double.Parse(reader[peptideMassColumn], CultureInfo.InvariantCulture) - 1.00727646688;

            return PeptideSearchHitFromImport.CreatePeptideEntries(sequence, peptideMass, ParseModifications(sequence.Length));
        }

        /// <summary>
        /// Entries are separated by ';'; the first run of digits in each is its position, and
        /// entries without digits are skipped.
        /// </summary>
        IEnumerable<IDictionary<string, object>> ParseModifications(int sequnceLength)
        {
            // Takes the text before the character preceding the digits as the name and drops the
            // last character after them, so entries are assumed to look like "Name(12)".
            var locationRegex = new Regex("([0-9]+)");

            var modifications = reader[peptideModificationColumn];
            var modificationsSplit = modifications.Split(';');

            foreach (var mod in modificationsSplit)
            {
                var location = locationRegex.Match(mod);
                if (location.Success)
                {
                    // A digit at index 0 makes the length -1 and throws
                    // ArgumentOutOfRangeException, which is not caught as a format error.
                    var modification = mod.Substring(0, location.Index-1);

                    // In ProteinLynx, Protein N-term gets 0 and then it started adding from one 
                    // Hence one is subtrated from the location.
                    // ProteinLynx's C-Term is sequnceLength+1 hence the condition behind if 
                    // statement checks and filters that.
                    var modificationLocation = Convert.ToInt32(mod.Substring(location.Index, mod.Length - location.Index - 1));
                    // Positions from 0 up to the sequence length are kept and shifted down by one,
                    // so the protein N-terminus 0 becomes -1 and the C-terminus at length + 1 is
                    // dropped.
                    if (modificationLocation < sequnceLength + 1 && modificationLocation > -2)
                    {
                        yield return PeptideSearchHitFromImport.CreateModificationEntry(modification, modificationLocation - 1);
                    }
                }
            }
        }

        int FindColumnIndex(string columnHeader)
        {
            int index = reader.GetFieldIndex(columnHeader);
            if (index == -1)
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                                                     Properties.Resources.CouldNotFindRequiredFieldFormat,
                                                     columnHeader));
            return index;
        }

        /// <summary>
        /// Throwing from the handler turns any parse error, including a missing field, into an
        /// exception for the caller.
        /// </summary>
        static void reader_ParseError(object sender, ParseErrorEventArgs e)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                                                                        Properties.Resources.ErrorParsingFileFormat,
                                                                        e.Error.Message),
                                          e.Error);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            reader.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
