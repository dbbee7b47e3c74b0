/*
 * Stamps the window's payroll, payments and two transport samples by clicking their handlers. It
 * takes each written document back from Stamped once its seal and UUID check out. It then asserts
 * counts, values and child order inside the complement. Each test also checks that the fifth box,
 * the sealed string, contains a telltale field.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CSNET.Tests
{
    public class ComplementTests : WindowTest
    {
        /// <summary>
        /// Element lookups match only this exact namespace, so a typo here makes Descendants find
        /// nothing and Single throw.
        /// </summary>
        static readonly XNamespace Nomina = "http://www.sat.gob.mx/nomina12";
        static readonly XNamespace Pago = "http://www.sat.gob.mx/Pagos20";
        static readonly XNamespace Cp = "http://www.sat.gob.mx/CartaPorte20";

        [Fact]
        public void Nomina_StampsPayrollComplement()
        {
            var boxes = Click("btnGeneraHonorarios_Click");
            // Single fails the test unless exactly one payroll element was written.
            XElement nomina = Stamped(boxes, "DemoCfdi40Nomina12.xml").Descendants(Nomina + "Nomina").Single();
            Assert.Equal("8628.40", (string)nomina.Attribute("TotalPercepciones"));
            Assert.Equal(4, nomina.Descendants(Nomina + "Percepcion").Count());
            Assert.Equal(5, nomina.Descendants(Nomina + "Deduccion").Count());
            // If SubsidioAlEmpleo were missing, Element would return null and the Attribute call
            // would throw, failing the test as surely as a wrong value would.
            Assert.Equal("0.00", (string)nomina.Descendants(Nomina + "OtroPago").Single().Element(Nomina + "SubsidioAlEmpleo").Attribute("SubsidioCausado"));
            Assert.Equal("20035", (string)nomina.Element(Nomina + "Emisor").Attribute("RegistroPatronal"));
            // The pipes pin a whole field: "|20035|" does not match inside "|120035|".
            Assert.Contains("|20035|", boxes[4].Text);
        }

        [Fact]
        public void Pagos_StampsTwoPaymentsWithTheirTaxes()
        {
            var boxes = Click("btnGeneraPagos20_Click");
            XElement pagos = Stamped(boxes, "demoPagos20CFDI40.xml").Descendants(Pago + "Pagos").Single();
            Assert.Equal("21600.00", (string)pagos.Element(Pago + "Totales").Attribute("MontoTotalPagos"));
            // Element takes only the first DoctoRelacionado of each payment, and Single then
            // requires exactly one TrasladoDR under it; order follows the document.
            Assert.Equal(new[] { "1379.31", "1600.00" }, pagos.Elements(Pago + "Pago").Select(p => (string)p.Element(Pago + "DoctoRelacionado")
                .Descendants(Pago + "TrasladoDR").Single().Attribute("ImporteDR")));
            Assert.Equal(new[] { "1379.31", "1600.00" }, pagos.Elements(Pago + "Pago").Select(p => (string)p.Descendants(Pago + "TrasladoP").Single().Attribute("ImporteP")));
            Assert.Contains("|21600.00|", boxes[4].Text);
        }

        /// <summary>What both Carta Porte samples pass: checks the complement and that the cadena holds it.</summary>
        static XElement CartaPorte(string handler, string xmlFile)
        {
            var boxes = Click(handler);
            XElement root = Stamped(boxes, xmlFile);
            XElement cartaPorte = root.Descendants(Cp + "CartaPorte").Single();
            // Assert.All passes on an empty sequence, which is why the count is checked next.
            Assert.All(cartaPorte.Descendants(Cp + "Ubicacion"), u => Assert.NotNull(u.Element(Cp + "Domicilio")));
            Assert.Equal(3, cartaPorte.Descendants(Cp + "Ubicacion").Count());
            // Each Mercancia must have a CantidadTransporta, or c is null and the Attribute call
            // throws.
            Assert.Equal(new[] { "OR101010>DE202020", "OR101010>DE202021" }, cartaPorte.Descendants(Cp + "Mercancia")
                .Select(m => m.Element(Cp + "CantidadTransporta")).Select(c => c.Attribute("IDOrigen").Value + ">" + c.Attribute("IDDestino").Value));
            XElement auto = cartaPorte.Descendants(Cp + "Autotransporte").Single();
            // Compares names in sequence, so the same children in another order fail.
            Assert.Equal(new[] { "IdentificacionVehicular", "Seguros", "Remolques" }, auto.Elements().Select(e => e.Name.LocalName));
            Assert.Single(auto.Descendants(Cp + "Remolque"));
            var figuras = cartaPorte.Descendants(Cp + "TiposFigura").ToList();
            Assert.Equal(3, figuras.Count);
            // figuras[1] is the second figure in document order.
            Assert.Equal(new[] { "PT01", "PT02" }, figuras[1].Elements(Cp + "PartesTransporte").Select(p => (string)p.Attribute("ParteTransporte")));
            Assert.Contains("|OR101010|", boxes[4].Text);
            // Returns the root so a caller can add checks of its own.
            return root;
        }

        [Fact]
        public void CartaPorteTraslado_StampsTransportComplement()
        {
            CartaPorte("btnGeneraCartaPorte20_Click", "DemoCfdi40TrasladoCartaPorte20.xml");
        }

        [Fact]
        public void CartaPorteIngreso_StampsTransportComplementWithConceptoTaxesTrasladosFirst()
        {
            XElement root = CartaPorte("btnGeneraCartaPorte20Ingreso_Click", "DemoCfdi40IngresoCartaPorte20.xml");
            XElement taxes = root.Descendants(Cfdi + "Concepto").Single().Element(Cfdi + "Impuestos");
            // The concept's Traslados must be written before its Retenciones.
            Assert.Equal(new[] { "Traslados", "Retenciones" }, taxes.Elements().Select(e => e.Name.LocalName));
        }
    }
}
