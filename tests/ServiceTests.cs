/*
 * Drives the window's cancellation, status, fiscal-data validation and RFC look-up handlers
 * against records seeded into each test's own folder. Where a case needs it, cfdi.txt or the key
 * is edited first. Each test then checks the captions and texts of the boxes in the order they
 * were shown.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CSNET.Tests
{
    public class ServiceTests : WindowTest
    {
        [Fact]
        public void Cancel_CancelsOnceThenReportsAlreadyCancelled()
        {
            var boxes = Click("btnCancelaCFDI2022_Click");
            Assert.Equal(new[] { "Success", "Archivo de Resultados" }, boxes.Select(b => b.Caption));
            Assert.Contains("ExitCode: 201", boxes[0].Text);
            Assert.Contains("Estado=Cancelado", boxes[1].Text);
            // A second click in the same folder must be reported as already cancelled.
            boxes = Click("btnCancelaCFDI2022_Click");
            Assert.Equal("Success", boxes[0].Caption);
            Assert.Contains("ExitCode: 202", boxes[0].Text);
        }

        [Fact]
        public void Cancel_UuidNotRecorded_ShowsNotFounded()
        {
            // Drops every record line with this UUID prefix, so the cancellation finds nothing.
            File.WriteAllLines("cfdi.txt", File.ReadAllLines("cfdi.txt").Where(l => !l.StartsWith("00000000-48f6")));
            Assert.Equal("NotFounded", Click("btnCancelaCFDI2022_Click")[0].Caption);
        }

        [Fact]
        public void Cancel_WrongKeyPassword_ShowsError()
        {
            ChangeKeyPassword();
            var boxes = Click("btnCancelaCFDI2022_Click");
            Assert.Equal("Error", boxes[0].Caption);
            // The window's log file, not a box, carries the password error.
            Assert.Contains("contrasena", File.ReadAllText("CancelaCFDI2022.log"));
        }

        [Theory]
        [InlineData("Vigente", "Cancelable")]
        [InlineData("Cancelado", "Cancelado")]
        [InlineData(null, "NotFounded")]
        public void Status_ShowsTheRecordedState(string estado, string caption)
        {
            // A null estado drops the lines starting with D3DB77B4; otherwise "|Vigente" becomes
            // "|" + estado, so "Cancelado" yields "|Cancelado" and "Vigente" leaves the line
            // unchanged.
            File.WriteAllLines("cfdi.txt", File.ReadAllLines("cfdi.txt").Where(l => !l.StartsWith("D3DB77B4") || estado != null)
                .Select(l => l.StartsWith("D3DB77B4") ? l.Replace("|Vigente", "|" + estado) : l));
            Assert.Equal(new[] { caption, "Archivo de Resultados" }, Click("btnGetStatus_Click").Select(b => b.Caption));
        }

        [Fact]
        public void Validation_MatchesDiffersAndUnregistered()
        {
            var boxes = Click("btnValidaDatosFiscales_Click");
            // Three RFCs are validated in turn, one box each, in this order.
            Assert.Equal(new[] { "Datos Validados Correctamente", "Datos Proporcionados incorrectos, pero tenemos los datos fiscales correctos",
                "Error en validación de datos fiscales" }, boxes.Select(b => b.Caption));
            Assert.Contains("Nombre=NUEVA WAL MART DE MEXICO", boxes[1].Text);
            // The mismatch box shows both the registered name and the name given.
            Assert.Contains("se dio 'WALMART'", boxes[1].Text);
            Assert.Contains("FOLR670417KD6 no esta registrado", boxes[2].Text);
        }

        [Fact]
        public void LookUp_FindsRegisteredRfcOnly()
        {
            var boxes = Click("btnConsultaDirectaRfc_Click");
            // Exactly two boxes: one found RFC and one unknown.
            Assert.Equal(new[] { "Datos Fiscales encontrados", "No tenemos información sobre el RFC" }, boxes.Select(b => b.Caption));
            Assert.Contains("RFC=NES220325179", boxes[0].Text);
            Assert.Contains("LODJ360912Q76 no esta registrado", boxes[1].Text);
        }
    }
}
