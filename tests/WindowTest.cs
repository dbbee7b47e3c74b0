using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

// The window's files are relative to the working folder, which is one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CSNET.Tests
{
    /// <summary>
    /// Runs Form1's click handlers in a fresh working folder, seeded with the certificates and
    /// records the build laid out, and reads the message boxes they show.
    /// </summary>
    public abstract class WindowTest : IDisposable
    {
        static readonly string[] Seed = { "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "pac.cer", "pac.pem", "cfdi.txt", "padron.txt" };
        readonly string home = Environment.CurrentDirectory;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "csnet-" + Guid.NewGuid().ToString("N"));

        protected WindowTest()
        {
            Directory.CreateDirectory(Folder);
            foreach (string name in Seed)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(Folder, name));
            Environment.CurrentDirectory = Folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = home;
            Directory.Delete(Folder, true);
        }

        /// <summary>Clicks through the handler and returns each box it showed, in order.</summary>
        protected static List<(string Caption, string Text)> Click(string handler)
        {
            var boxes = new List<(string Caption, string Text)>();
            var seen = new HashSet<Form>();
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var form = new Form1())
            using (var timer = new Timer { Interval = 10 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form && seen.Add(f)).ToList())
                    {
                        boxes.Add((box.Text, (string)text.GetValue(box)));
                        box.Close();
                    }
                };
                timer.Start();
                typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { form, EventArgs.Empty });
            }
            return boxes;
        }

        protected static readonly XNamespace Cfdi = "http://www.sat.gob.mx/cfd/4";
        protected static readonly XNamespace Tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";

        /// <summary>
        /// Checks the 21 GetValue boxes and the written XML: its Sello verifies against its own
        /// Certificado over slot 5's cadena, and its timbre carries slot 9's UUID.
        /// </summary>
        protected static XElement Stamped(List<(string Caption, string Text)> boxes, string xmlFile)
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

        /// <summary>Encrypts the CSD's key anew with another password than the window passes.</summary>
        protected static void ChangeKeyPassword()
        {
            var openssl = Process.Start(new ProcessStartInfo("openssl", "pkcs8 -topk8 -inform DER -in CSD_EKU9003173C9.key " +
                "-passin pass:12345678a -outform DER -v2 des3 -passout pass:otra -out otra.key") { UseShellExecute = false });
            openssl.WaitForExit();
            Assert.Equal(0, openssl.ExitCode);
            File.Copy("otra.key", "CSD_EKU9003173C9.key", true);
        }
    }
}
