/*
 * Stamps the plain 4.0 samples through the window and checks each written document after Stamped
 * has verified its seal and UUID. A last test covers the wrong-password path, where nothing is
 * written.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CSNET.Tests
{
    public class StampTests : WindowTest
    {
        [Fact]
        public void Basico_StampsDocumentWithTwoRelationGroups()
        {
            XElement root = Stamped(Click("btnGeneraCFDI40_Click"), "demoIngresoCFDI40.xml");
            // Group order is document order, so four and two must come in that sequence.
            Assert.Equal(new[] { 4, 2 }, root.Elements(Cfdi + "CfdiRelacionados").Select(g => g.Elements(Cfdi + "CfdiRelacionado").Count()));
            Assert.Equal("7000.00", (string)root.Attribute("Total"));
        }

        [Fact]
        public void VentasDelDia_StampsGlobalDocumentWithThreeConceptos()
        {
            XElement root = Stamped(Click("btnVentasDia_Click"), "DemoIngresoCfdi40VentasDiarias.xml");
            Assert.Equal("2022", (string)root.Element(Cfdi + "InformacionGlobal").Attribute("Año"));
            Assert.Equal(3, root.Element(Cfdi + "Conceptos").Elements(Cfdi + "Concepto").Count());
        }

        [Fact]
        public void PublicoGeneral_StampsDocumentForGenericReceptor()
        {
            XElement root = Stamped(Click("btnPublicoGeneral_Click"), "DemoIngresoCfdi40PublicoGeneral.xml");
            // The receptor must carry the generic RFC.
            Assert.Equal("XAXX010101000", (string)root.Element(Cfdi + "Receptor").Attribute("Rfc"));
        }

        [Fact]
        public void WrongKeyPassword_ShowsOneErrorBoxAndWritesNoXml()
        {
            ChangeKeyPassword();
            var boxes = Click("btnGeneraCFDI40_Click");
            // Single also proves that exactly one box appeared.
            Assert.Equal("ErrorContrasena", boxes.Single().Caption);
            Assert.Contains("contrasena", boxes.Single().Text);
            // No document may be written when sealing fails.
            Assert.False(File.Exists("demoIngresoCFDI40.xml"));
        }
    }
}
