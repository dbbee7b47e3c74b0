using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace CSNET.Tests
{
    public class StampTests : WindowTest
    {
        static readonly XNamespace Cfdi = "http://www.sat.gob.mx/cfd/4";
        static readonly XNamespace Tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";

        /// <summary>
        /// Checks the 21 GetValue boxes and the written XML: its Sello verifies against its own
        /// Certificado over slot 5's cadena, and its timbre carries slot 9's UUID.
        /// </summary>
        static XElement Stamped(List<(string Caption, string Text)> boxes, string xmlFile)
        {
            Assert.Equal(Enumerable.Range(1, 21).Select(i => string.Format("GetValue [{0}]", i)), boxes.Select(b => b.Caption));
            Assert.Equal("OK", boxes[0].Text);
            XElement root = XElement.Load(xmlFile);
            var certificate = new X509Certificate2(Convert.FromBase64String((string)root.Attribute("Certificado")));
            using (RSA rsa = certificate.GetRSAPublicKey())
                Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes(boxes[4].Text), Convert.FromBase64String((string)root.Attribute("Sello")),
                    HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Equal(boxes[8].Text, (string)root.Descendants(Tfd + "TimbreFiscalDigital").Single().Attribute("UUID"));
            return root;
        }

        [Fact]
        public void Basico_StampsDocumentWithTwoRelationGroups()
        {
            XElement root = Stamped(Click("btnGeneraCFDI40_Click"), "demoIngresoCFDI40.xml");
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
            Assert.Equal("XAXX010101000", (string)root.Element(Cfdi + "Receptor").Attribute("Rfc"));
        }

        [Fact]
        public void WrongKeyPassword_ShowsOneErrorBoxAndWritesNoXml()
        {
            ChangeKeyPassword();
            var boxes = Click("btnGeneraCFDI40_Click");
            Assert.Equal("ErrorContrasena", boxes.Single().Caption);
            Assert.Contains("contrasena", boxes.Single().Text);
            Assert.False(File.Exists("demoIngresoCFDI40.xml"));
        }
    }
}
