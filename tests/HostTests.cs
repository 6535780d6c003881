/*
 * Checks that a MEF directory catalog over the test's own folder yields exactly one export under
 * the import contract, carrying the expected title and identifier metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Xunit;

namespace ProteinLynxFinalPeptideMsmsImport.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostFindsImportByContractWithMetadata()
        {
            using (var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory)))
            {
                // Single fails if the contract matches no export or several.
                var export = container.GetExports<Func<IEnumerable<IDictionary<string, object>>>, IDictionary<string, object>>(
                    "Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2").Single();

                Assert.Equal("PLGS v2.3 (final peptide report)", export.Metadata["Title"]);
                Assert.Equal("ProteinLynxFinalPeptide", export.Metadata["Identifier"]);
                // Reading Value only creates the function; the import itself is never called here.
                Assert.NotNull(export.Value);
            }
        }
    }
}
