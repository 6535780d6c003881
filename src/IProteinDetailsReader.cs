/*
 * Contract for turning the current CSV row's protein columns, plus a mass, into protein entries.
 */
using System.Collections.Generic;
using Nonlinear.Atlanta.CsvParse;

namespace ProteinLynxFinalPeptideMsmsImport
{
    internal interface IProteinDetailsReader
    {
        IEnumerable<KeyValuePair<string, object>> CreateProtein(CsvReader reader, double proteinMass);
    }
}
