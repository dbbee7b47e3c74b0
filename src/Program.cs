/*
 * Builds a small Windows Forms window whose buttons each run a fixed call sequence against the
 * native functions on wrappers and report the outcome in message boxes. Seven buttons build a
 * document. Each one creates a handle with a log file and sets connection info. It then fills
 * header, issuer, recipient, items, taxes and any complement in that order, processes the handle
 * with certificate, key and output path, reads numbered result values and frees it. The cancel,
 * status, validation and lookup buttons make one to three direct calls each, branch on the integer
 * ExitCode and show INI or LOG files given by relative paths. Program.Main starts the form on an
 * STA thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace CSNET
{

    /// <summary>
    /// Holds no state beyond its buttons, so every click starts from scratch and no handler depends
    /// on another having run first.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Each button is created, placed and wired to its _Click handler in InitializeComponent.
        /// They are stacked at x=50 every 49 pixels from y=12 to y=502, each 233×43. The window
        /// width is fixed at 364 while its height may range from 505 to 612.
        /// </summary>
        private Button btnGeneraPagos20;
        private Button btnGeneraHonorarios;
        private Button btnGeneraCFDI40;
        private Button btnCancelaCFDI2022;
        private Button btnGetStatus;
        private Button btnGeneraCartaPorte20;
        private Button btnGeneraCartaPorte20Ingreso;
        private Button btnVentasDia;
        private Button btnPublicoGeneral;
        private Button btnValidaDatosFiscales;
        private Button btnConsultaDirectaRfc;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run before the form is shown, because it creates every button,
        /// attaches the Click handlers and sets the window limits; until then the button fields are
        /// null.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and this branch is
            // skipped; the null check keeps that case from throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs on both paths so the base Form still releases its window resources when
            // disposing is false.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.btnGeneraPagos20 = new System.Windows.Forms.Button();
			this.btnGeneraHonorarios = new System.Windows.Forms.Button();
			this.btnGeneraCFDI40 = new System.Windows.Forms.Button();
			this.btnCancelaCFDI2022 = new System.Windows.Forms.Button();
			this.btnGetStatus = new System.Windows.Forms.Button();
			this.btnGeneraCartaPorte20 = new System.Windows.Forms.Button();
			this.btnGeneraCartaPorte20Ingreso = new System.Windows.Forms.Button();
			this.btnVentasDia = new System.Windows.Forms.Button();
			this.btnPublicoGeneral = new System.Windows.Forms.Button();
			this.btnValidaDatosFiscales = new System.Windows.Forms.Button();
			this.btnConsultaDirectaRfc = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnGeneraPagos20
			// 
			this.btnGeneraPagos20.Location = new System.Drawing.Point(50, 61);
			this.btnGeneraPagos20.Name = "btnGeneraPagos20";
			this.btnGeneraPagos20.Size = new System.Drawing.Size(233, 43);
			this.btnGeneraPagos20.TabIndex = 5;
			this.btnGeneraPagos20.Text = "CFDI 4.0 con Complemento  Pagos 2.0";
			this.btnGeneraPagos20.UseVisualStyleBackColor = true;
			this.btnGeneraPagos20.Click += new System.EventHandler(this.btnGeneraPagos20_Click);
			// 
			// btnGeneraHonorarios
			// 
			this.btnGeneraHonorarios.Location = new System.Drawing.Point(50, 208);
			this.btnGeneraHonorarios.Name = "btnGeneraHonorarios";
			this.btnGeneraHonorarios.Size = new System.Drawing.Size(233, 43);
			this.btnGeneraHonorarios.TabIndex = 4;
			this.btnGeneraHonorarios.Text = "CFDI 4.0 con Nomina 1.2";
			this.btnGeneraHonorarios.UseVisualStyleBackColor = true;
			this.btnGeneraHonorarios.Click += new System.EventHandler(this.btnGeneraHonorarios_Click);
			// 
			// btnGeneraCFDI40
			// 
			this.btnGeneraCFDI40.Location = new System.Drawing.Point(50, 12);
			this.btnGeneraCFDI40.Name = "btnGeneraCFDI40";
			this.btnGeneraCFDI40.Size = new System.Drawing.Size(233, 43);
			this.btnGeneraCFDI40.TabIndex = 3;
			this.btnGeneraCFDI40.Text = "CFDI 4.0 Basico";
			this.btnGeneraCFDI40.UseVisualStyleBackColor = true;
			this.btnGeneraCFDI40.Click += new System.EventHandler(this.btnGeneraCFDI40_Click);
			// 
			// btnCancelaCFDI2022
			// 
			this.btnCancelaCFDI2022.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCancelaCFDI2022.Location = new System.Drawing.Point(50, 355);
			this.btnCancelaCFDI2022.Name = "btnCancelaCFDI2022";
			this.btnCancelaCFDI2022.Size = new System.Drawing.Size(233, 43);
			this.btnCancelaCFDI2022.TabIndex = 6;
			this.btnCancelaCFDI2022.Text = "CancelaCFDI2022";
			this.btnCancelaCFDI2022.UseVisualStyleBackColor = true;
			this.btnCancelaCFDI2022.Click += new System.EventHandler(this.btnCancelaCFDI2022_Click);
			// 
			// btnGetStatus
			// 
			this.btnGetStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnGetStatus.Location = new System.Drawing.Point(50, 404);
			this.btnGetStatus.Name = "btnGetStatus";
			this.btnGetStatus.Size = new System.Drawing.Size(233, 43);
			this.btnGetStatus.TabIndex = 7;
			this.btnGetStatus.Text = "GetStatusCFDI";
			this.btnGetStatus.UseVisualStyleBackColor = true;
			this.btnGetStatus.Click += new System.EventHandler(this.btnGetStatus_Click);
			// 
			// btnGeneraCartaPorte20
			// 
			this.btnGeneraCartaPorte20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnGeneraCartaPorte20.Location = new System.Drawing.Point(50, 110);
			this.btnGeneraCartaPorte20.Name = "btnGeneraCartaPorte20";
			this.btnGeneraCartaPorte20.Size = new System.Drawing.Size(233, 43);
			this.btnGeneraCartaPorte20.TabIndex = 9;
			this.btnGeneraCartaPorte20.Text = "CFDI 4.0 de Traslado con Carta Porte 2.0";
			this.btnGeneraCartaPorte20.UseVisualStyleBackColor = true;
			this.btnGeneraCartaPorte20.Click += new System.EventHandler(this.btnGeneraCartaPorte20_Click);
			// 
			// btnGeneraCartaPorte20Ingreso
			// 
			this.btnGeneraCartaPorte20Ingreso.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnGeneraCartaPorte20Ingreso.Location = new System.Drawing.Point(50, 159);
			this.btnGeneraCartaPorte20Ingreso.Name = "btnGeneraCartaPorte20Ingreso";
			this.btnGeneraCartaPorte20Ingreso.Size = new System.Drawing.Size(233, 43);
			this.btnGeneraCartaPorte20Ingreso.TabIndex = 10;
			this.btnGeneraCartaPorte20Ingreso.Text = "CFDI 4.0 Ingreso con Carta Porte 2.0";
			this.btnGeneraCartaPorte20Ingreso.UseVisualStyleBackColor = true;
			this.btnGeneraCartaPorte20Ingreso.Click += new System.EventHandler(this.btnGeneraCartaPorte20Ingreso_Click);
			// 
			// btnVentasDia
			// 
			this.btnVentasDia.Location = new System.Drawing.Point(50, 257);
			this.btnVentasDia.Name = "btnVentasDia";
			this.btnVentasDia.Size = new System.Drawing.Size(233, 43);
			this.btnVentasDia.TabIndex = 11;
			this.btnVentasDia.Text = "CFDI 4.0 Ventas del dia";
			this.btnVentasDia.UseVisualStyleBackColor = true;
			this.btnVentasDia.Click += new System.EventHandler(this.btnVentasDia_Click);
			// 
			// btnPublicoGeneral
			// 
			this.btnPublicoGeneral.Location = new System.Drawing.Point(50, 306);
			this.btnPublicoGeneral.Name = "btnPublicoGeneral";
			this.btnPublicoGeneral.Size = new System.Drawing.Size(233, 43);
			this.btnPublicoGeneral.TabIndex = 12;
			this.btnPublicoGeneral.Text = "CFDI 4.0 Publico en general";
			this.btnPublicoGeneral.UseVisualStyleBackColor = true;
			this.btnPublicoGeneral.Click += new System.EventHandler(this.btnPublicoGeneral_Click);
			// 
			// btnValidaDatosFiscales
			// 
			this.btnValidaDatosFiscales.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnValidaDatosFiscales.Location = new System.Drawing.Point(50, 453);
			this.btnValidaDatosFiscales.Name = "btnValidaDatosFiscales";
			this.btnValidaDatosFiscales.Size = new System.Drawing.Size(233, 43);
			this.btnValidaDatosFiscales.TabIndex = 13;
			this.btnValidaDatosFiscales.Text = "Valida Datos Fiscales";
			this.btnValidaDatosFiscales.UseVisualStyleBackColor = true;
			this.btnValidaDatosFiscales.Click += new System.EventHandler(this.btnValidaDatosFiscales_Click);
			// 
			// btnConsultaDirectaRfc
			// 
			this.btnConsultaDirectaRfc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnConsultaDirectaRfc.Location = new System.Drawing.Point(50, 502);
			this.btnConsultaDirectaRfc.Name = "btnConsultaDirectaRfc";
			this.btnConsultaDirectaRfc.Size = new System.Drawing.Size(233, 43);
			this.btnConsultaDirectaRfc.TabIndex = 14;
			this.btnConsultaDirectaRfc.Text = "Consulta Directa por RFC";
			this.btnConsultaDirectaRfc.UseVisualStyleBackColor = true;
			this.btnConsultaDirectaRfc.Click += new System.EventHandler(this.btnConsultaDirectaRfc_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(348, 573);
			this.Controls.Add(this.btnConsultaDirectaRfc);
			this.Controls.Add(this.btnValidaDatosFiscales);
			this.Controls.Add(this.btnPublicoGeneral);
			this.Controls.Add(this.btnVentasDia);
			this.Controls.Add(this.btnGeneraCartaPorte20Ingreso);
			this.Controls.Add(this.btnGeneraCartaPorte20);
			this.Controls.Add(this.btnGetStatus);
			this.Controls.Add(this.btnCancelaCFDI2022);
			this.Controls.Add(this.btnGeneraPagos20);
			this.Controls.Add(this.btnGeneraHonorarios);
			this.Controls.Add(this.btnGeneraCFDI40);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(364, 612);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(364, 505);
			this.Name = "Form1";
			this.Text = "CFDI40 - C#NET";
			this.ResumeLayout(false);

        }

        #endregion

        /**
         * Genera un CFDI 4.0 básico
         **/
        private void btnGeneraCFDI40_Click(object sender, EventArgs e)
        {

            // Opens a version "4.0" document handle that logs to demoIngresoCFDI40.log. Every
            // later call in this handler takes this IntPtr, and the handle reaches VirtualXML_Free
            // at the end on both branches. Content is added top down: two groups of related UUIDs,
            // then header, issuer, recipient, item and taxes.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "demoIngresoCFDI40.log");
            // Connection credentials go onto the handle before any content, the same first step
            // every document handler here takes.
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");

            //---Rango de multiple Relacion (CFDI Rel.1) 
            wrappers.VirtualXML_AddCfdiRelacionados_cfdi40(xml, "01", "01000000-0000-0000-0000-000000000001", "01000000-0000-0000-0000-000000000002", "01000000-0000-0000-0000-000000000003", "", "", "", "", "", "", "");

            //---CFDI Rel.1
            wrappers.VirtualXML_AddCfdiRelacionado_cfdi40(xml, "01000000-0000-0000-0000-111111111111");


            //---Rango de multiple Relacion (CFDI Rel.2) 
            wrappers.VirtualXML_AddCfdiRelacionados_cfdi40(xml, "02", "02000000-0000-0000-0000-000000000001", "", "", "", "", "", "", "", "", "");

            //---CFDI Rel.1
            wrappers.VirtualXML_AddCfdiRelacionado_cfdi40(xml, "02000000-0000-0000-0000-222222222222");


            // The header amounts must agree with the item and taxes below. The subtotal 6034.48
            // plus the transferred 965.52 gives the total 7000.00. Discount is 0.00 and exchange
            // rate 1 with currency MXN.
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "CJZ", "7303", "%cb_date", "99", "CREDITO",
            "6034.48", "0.00", "MXN", "1", "7000.00", "I", "PPD", "07270", "" /*Confirmación*/, "01");
            // The issuer RFC is the same one that appears in the certificate and key file names
            // passed at processing, and every document handler uses this same issuer.
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "CTE940531F58", "COMERCIAL EJEMPLO SA",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "G03", "53050", "601" /*Régimen Fiscal Receptor*/);
            // Quantity 1.000 times unit value 6034.48 gives the amount 6034.48, with a 0.00
            // discount. The item tax call comes directly after the item, an order every handler
            // here keeps.
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "43211500", "EQU-0025", "1.000",
            "H87", "Computadora", "COMPUTADORA HP PORTATIL", "6034.48", "6034.48", "0.00", "02");
            // Item-level transferred tax: base 6034.48 at rate 0.160000 gives 965.5168, passed
            // rounded as 965.52.
            wrappers.VirtualXML_AddConceptoTraslado_cfdi40(xml, "6034.48", "002", "Tasa", "0.160000", "965.52");
            //------
            wrappers.VirtualXML_SetImpuestosInfo_cfdi40(xml, "965.52", "");
            // The document-level entry repeats the single item's tax, 965.52 on base 6034.48. With
            // several items these become sums, as the daily-sales handler shows.
            wrappers.VirtualXML_AddTraslado_cfdi40(xml, "002", "Tasa", "0.160000", "965.52", "6034.48");

            // Signs with the certificate, key and its password and writes the XML under the given
            // relative name. The returned ExitCode is the only success signal checked, with 0
            // taken as processed.
            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "demoIngresoCFDI40.xml");

            if (ExitCode == 0) //CFDI procesado correctamente
            {
                // On success all 21 numbered values are shown one by one in modal boxes, so the
                // user dismisses 21 dialogs; the index also goes into each box title.
                for (int i = 1; i <= 21; i++)
                {
                    // GetValue returns a pointer to a UTF-16 string, and PtrToStringUni copies it
                    // into a managed string before the box is shown.
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // On failure only indexes 1 and 2 are read: the first becomes the box title and
                // the second follows the fixed error prefix.
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Releases the handle on both branches; after this, xml must not be passed to any
            // other call.
            wrappers.VirtualXML_Free(xml);
        }


        /**
         * Ejemplo 252: Generar CFDI 4.0 Ingreso con Complemento Nómina 1.2
         **/
        private void btnGeneraHonorarios_Click(object sender, EventArgs e)
        {

            // Payroll document on the same handle pattern. After the base item it adds, in order,
            // the payroll header, employer and employee data, the earnings, the deductions and one
            // other-payment entry.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "DemoCfdi40Nomina12.log");
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");
            // Header amounts balance: subtotal 8628.40 minus discount 2315.83 gives the total
            // 6312.57. The discount equals the sum of all payroll deductions added below.
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "NOM", "1234", "%cb_date", "",
            "", "8628.40", "2315.83", "MXN", "", "6312.57", "N", "PUE", "07270", "" /*Confirmación*/, "01");
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "FOSM380609Q76", "JUAN PEREZ GARCIA",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "CN01", "53050", "605" /*Régimen Fiscal Receptor*/);
            // The single item carries the same 8628.40 value and 2315.83 discount as the header,
            // so header and item totals stay equal.
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "84111505", "", "1", "ACT", "", "Pago de nómina",
            "8628.40", "8628.40", "2315.83", "01");
            // The period runs from 2022-01-01 to 2022-01-15, with 15 passed as the day count. The
            // figures 8628.40 and 2315.83 repeat the earnings and deductions totals.
            wrappers.VirtualXML_SetNomina12(xml, "O", "2022-01-01", "2022-01-15", "2022-01-15", "15", "8628.40",
            "2315.83", "0.00");
            wrappers.VirtualXML_Nomina12SetEmisor(xml, "", "20035", "", "", "");
            wrappers.VirtualXML_Nomina12SetReceptor(xml, "FOSM380609HDFLLR08", "01186258", "2022-01-01", "P15D",
            "01", "", "01", "02", "164", "UNIDAD DE APOYO ADMINISTRATIVA", "Director", "1", "04", "012", "2785594979", "8302.95", "546.00", "MEX");
            // 8210.40 plus 418.00 gives the 8628.40 total. The three earnings 5560.80 + 1581.15 +
            // 1068.45 sum to 8210.40, and the fourth carries the 418.00.
            wrappers.VirtualXML_Nomina12SetPercepciones(xml, "8628.40", "0.00", "0.00", "8210.40", "418.00");

            //---Percepciones
            wrappers.VirtualXML_Nomina12AddPercepcion(xml, "001", "001", "SUELDO BASE", "5560.80", "0.00", "", "", "", "", "", "");
            wrappers.VirtualXML_Nomina12AddPercepcion(xml, "002", "002", "GRATIFICACION", "1581.15", "0.00", "", "", "", "", "", "");
            wrappers.VirtualXML_Nomina12AddPercepcion(xml, "038", "016", "COMPENSACION POR RETABULACION", "1068.45", "0.00", "", "", "", "", "", "");
            // This entry puts 418.00 in the second amount column, where the three earlier entries
            // have 0.00, matching the 418.00 in the totals call.
            wrappers.VirtualXML_Nomina12AddPercepcion(xml, "029", "029", "DESPENSA", "0.00", "418.00", "", "", "", "", "", "");
            //-----
            wrappers.VirtualXML_Nomina12SetDeducciones(xml, "1116.65", "1199.18");
            //---Deducciones
            wrappers.VirtualXML_Nomina12AddDeduccion(xml, "001", "001", "CUOTAS DE SERVICIO DE SALUD", "349.65");
            // The deductions split across the two totals passed above: 349.65 + 461.16 + 105.84 +
            // 200.00 = 1116.65, and the ISR entry alone is 1199.18. Together they give 2315.83,
            // the header discount.
            wrappers.VirtualXML_Nomina12AddDeduccion(xml, "001", "001", "CUOTAS AL SISTEMA SOLIDARIO DE REPARTO", "461.16");
            wrappers.VirtualXML_Nomina12AddDeduccion(xml, "001", "001", "CUOTAS AL SISTEMA DE CAPITALIZACION INDIVIDUAL", "105.84");
            // Its 1199.18 equals the second figure passed to Nomina12SetDeducciones, so changing
            // it means changing that call and the header discount too.
            wrappers.VirtualXML_Nomina12AddDeduccion(xml, "002", "002", "ISR", "1199.18");
            wrappers.VirtualXML_Nomina12AddDeduccion(xml, "004", "004", "AHORRO VOLUNTARIO", "200.00");
            //-----
            //---OtrosPagos
            wrappers.VirtualXML_Nomina12AddOtroPago(xml, "002", "CredSal", "Credito al Salario", "0.00", "", "", "", "0.00");
            //-----

            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "DemoCfdi40Nomina12.xml");

            if (ExitCode == 0) //CFDI procesado correctamente
            {
                for (int i = 1; i <= 21; i++)
                {
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wrappers.VirtualXML_Free(xml);
        }


        /**
         * Ejemplo 289: Generar CFDI 4.0 de Pagos 2.0 de manera Offline
         **/
        private void btnGeneraPagos20_Click(object sender, EventArgs e)
        {

            // Payment document: the header subtotal and total are 0 in currency XXX, and the
            // single item has 0 values, so all real amounts appear only in the payment calls.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "demoPagos20CFDI40.log");
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "", "12629", "%cb_date", "", "",
            "0", "", "XXX", "", "0", "P", "", "72150", "" /*Confirmación*/, "01");
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "CTE940531F58", "COMERCIAL EJEMPLO SA",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "CP01", "53050", "601" /*Régimen Fiscal Receptor*/);
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "84111506", "", "1", "ACT", "", "Pago",
            "0", "0", "", "01");

            // Complement totals are sums over the two payments below. The bases give 8620.69 +
            // 10000.00 = 18620.69 and the taxes 1379.31 + 1600.00 = 2979.31. The amounts paid give
            // 10000.00 + 11600.00 = 21600.00.
            wrappers.VirtualXML_SetPagos20(xml, "", "", "", "18620.69", "2979.31", "", "", "", "", "", "21600.00");

            //--Pago Num 1
            wrappers.VirtualXML_Pagos20AddPago(xml, "2022-01-10T01:01:01", "03", "MXN", "1",
            "10000.00", "0000842", "", "", "", "", "", "", "", "", "");
            //----Docto num 1 solo del pago num 1
            wrappers.VirtualXML_Pagos20AddPagoDoctoRelacionado(xml, "8ADC78F8-4444-4444-4444-121212121212",
            "Serie", "0001", "MXN", "1", "1", "15000.00", "10000.00", "5000.00", "02");
            //-----Traslados de DoctoRelacionado
            wrappers.VirtualXML_Pagos20AddPagoDoctoRelacionadoTrasladoDR(xml, "8620.69", "002", "Tasa", "0.160000", "1379.31");
            //----Traslados de Pago
            wrappers.VirtualXML_Pagos20AddPagoImpuestosPTrasladoP(xml, "8620.69", "002", "Tasa", "0.160000", "1379.31");

            //--Pago Num 2
            wrappers.VirtualXML_Pagos20AddPago(xml, "2022-01-01T10:01:01", "03", "MXN", "1",
            "11600.00", "0000843", "", "", "", "", "", "", "", "", "");
            //----Docto num 1 solo del pago num 2
            wrappers.VirtualXML_Pagos20AddPagoDoctoRelacionado(xml, "8ADC78F8-4AB4-44FC-34AD-121212121212",
            "Serie", "00002", "MXN", "1", "1", "11600.00", "11600.00", "0.00", "02");
            //---Traslados de DoctoRelacionado
            wrappers.VirtualXML_Pagos20AddPagoDoctoRelacionadoTrasladoDR(xml, "10000.00", "002", "Tasa", "0.160000", "1600.00");
            //----Traslados de Pago
            wrappers.VirtualXML_Pagos20AddPagoImpuestosPTrasladoP(xml, "10000.00", "002", "Tasa", "0.160000", "1600.00");


            // The calls for each payment are grouped right after its AddPago: payment, related
            // document, that document's tax, then payment tax. In payment 1 the document goes from
            // 15000.00 by 10000.00 to 5000.00, and 8620.69 × 0.160000 ≈ 1379.31. In payment 2 it
            // goes from 11600.00 to 0.00, and 10000.00 + 1600.00 = 11600.00.
            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "demoPagos20CFDI40.xml");

            // The result handling here is the same as in the basic handler: 21 values on success,
            // indexes 1 and 2 on failure.
            if (ExitCode == 0) //CFDI procesado correctamente
            {
                for (int i = 1; i <= 21; i++)
                {
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wrappers.VirtualXML_Free(xml);
        }


        /**
         * Ejemplo 251: Generar CFDI 4.0 de Traslado con Complemento de Carta Porte 2.0
         **/
        private void btnGeneraCartaPorte20_Click(object sender, EventArgs e)
        {

            // Transfer document with a transport complement: issuer and recipient share the same
            // RFC, and the header subtotal and total are both 0 in currency XXX.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "DemoCfdi40TrasladoCartaPorte20.log");
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "CP", "001", "%cb_date", "", "", "0",
            "", "XXX", "", "0", "T", "", "02760", "" /*Confirmación*/, "01");
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "S01", "26015", "601" /*Régimen Fiscal Receptor*/);
            // The two items differ only in quantity (1 and 330) and description, and both carry 0
            // unit value and amount.
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "12164502", "1158D10887", "1", "H87", "Pza", "Articulo 1", "0", "0", "", "01");
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "12164502", "1158D10887", "330", "H87", "Pza", "Articulo 2", "0", "0", "", "01");
            // Opens the transport complement. Locations, goods, vehicle and transport figures
            // follow in that order.
            wrappers.VirtualXML_SetCartaPorte20(xml, "No", "", "", "", "2");
            // The location IDs OR101010, DE202020 and DE202021 are referenced again by the
            // CantidadTransporta calls. Changing an ID here means changing it there as well.
            wrappers.VirtualXML_CartaPorte20AddUbicacion(xml, "Origen", "OR101010", "EKU9003173C9", "", "", "", "", "", "",
            "2021-11-01T00:00:00", "", "", "calle origen 1", "211", "", "0347", "23", "", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddUbicacion(xml, "Destino", "DE202020", "AAA010101AAA", "", "", "", "", "", "",
            "2021-11-01T01:00:00", "", "1", "calle destino 1", "214", "", "0347", "23", "entre av. lazaro cardenas y calle 32", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddUbicacion(xml, "Destino", "DE202021", "AAA010101AAA", "", "", "", "", "", "",
            "2021-11-01T02:00:00", "", "1", "calle destino 2", "125", "", "0347", "23", "Zorro Abarrotero", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20SetMercancias(xml, "2.0", "XBX", "", "2", "");
            // Each goods line is followed by its own CantidadTransporta call: Mercancia 1 goes
            // from OR101010 to DE202020 and Mercancia 2 from OR101010 to DE202021.
            wrappers.VirtualXML_CartaPorte20AddMercancia(xml, "11121900", "", "Mercancia 1", "1.0", "XBX", "", "", "Sí",
            "1266", "4H2", "", "1.0", "", "", "", "", "", "", "", "", "");
            wrappers.VirtualXML_CartaPorte20AddMercanciaCantidadTransporta(xml, "1", "OR101010", "DE202020", "");
            wrappers.VirtualXML_CartaPorte20AddMercancia(xml, "11121900", "", "Mercancia 2", "1.0", "XBX", "", "", "Sí",
            "1266", "4H2", "", "1.0", "", "", "", "", "", "", "", "", "");
            wrappers.VirtualXML_CartaPorte20AddMercanciaCantidadTransporta(xml, "1", "OR101010", "DE202021", "");
            // Vehicle and insurance data are set once, after all goods lines and before the
            // transport figures.
            wrappers.VirtualXML_CartaPorte20SetMercanciasAutotransporte(xml, "TPAF01", "NumPermisoSCT", "VL",
            "PLAC892", "2009", "Seguros Atlas", "123456789", "GNP Seguros", "123456789", "ABA Seguros", "", "", "CTR003", "PAX1234", "", "");
            // Three figure entries follow with type codes 01, 02 and 04. The parts call passing
            // PT02 comes right after the 02 entry.
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(xml, "01", "PEMJ420113SG1", "a234567890", "Lopez Ruiz Pedro",
            "", "", "", "Brisa", "423", "", "0347", "23", "Atras del estadio", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(xml, "02", "PEMJ420113SG1", "", "Torres Mendez Luis", "",
            "", "PT01", "Padre Lerchundi", "523", "", "0347", "23", "", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFiguraPartesTransporte(xml, "PT02");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(xml, "04", "PEMJ420113SG1", "", "", "", "",
            "", "Otra calle de prueba", "45", "", "0347", "23", "", "004", "COA", "MEX", "25350");

            // The output XML shares its base name with the log file given at creation, so both
            // files sit side by side in the current directory.
            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "DemoCfdi40TrasladoCartaPorte20.xml");

            if (ExitCode == 0) //CFDI procesado correctamente
            {
                for (int i = 1; i <= 21; i++)
                {
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wrappers.VirtualXML_Free(xml);
        }

        /**
         * Ejemplo 254: Generar CFDI 4.0 de Ingreso con Complemento de Carta Porte 2.0
         **/
        private void btnGeneraCartaPorte20Ingreso_Click(object sender, EventArgs e)
        {

            // Same transport complement as the transfer handler, here on an income document with a
            // billed freight item. The item taxes and summary taxes are set before the complement
            // is opened.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "DemoCfdi40IngresoCartaPorte20.log");
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");
            // Total 28000.00 = subtotal 25000.00 + transferred 4000.00 − withheld 1000.00.
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "CP2", "001", "%cb_date", "01", "",
            "25000.00", "", "MXN", "1", "28000.00", "I", "PUE", "06300", "" /*Confirmación*/, "01");
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "FOSM380609Q76", "JUAN PEREZ GARCIA",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "G03", "53050", "612" /*Régimen Fiscal Receptor*/);
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "78101500", "01", "1", "E48", "SERVICIO", "Flete de mercancias",
            "25000.00", "25000.00", "", "02");
            // Withholding: 25000.00 × 0.040000 = 1000.00. The transferred tax on the next line is
            // 25000.00 × 0.160000 = 4000.00.
            wrappers.VirtualXML_AddConceptoRetencion_cfdi40(xml, "25000.00", "002", "Tasa", "0.040000", "1000.00");
            wrappers.VirtualXML_AddConceptoTraslado_cfdi40(xml, "25000.00", "002", "Tasa", "0.160000", "4000.00");
            // The transferred total 4000.00 comes first and the withheld 1000.00 second. The other
            // handlers pass an empty string in second place when nothing is withheld.
            wrappers.VirtualXML_SetImpuestosInfo_cfdi40(xml, "4000.00", "1000.00");
            // The document-level withholding repeats the item's 1000.00 and, unlike AddTraslado,
            // takes no rate or base.
            wrappers.VirtualXML_AddRetencion_cfdi40(xml, "002", "1000.00");
            wrappers.VirtualXML_AddTraslado_cfdi40(xml, "002", "Tasa", "0.160000", "4000.00", "25000.00");
            wrappers.VirtualXML_SetCartaPorte20(xml, "No", "", "", "", "2");
            wrappers.VirtualXML_CartaPorte20AddUbicacion(xml, "Origen", "OR101010", "EKU9003173C9", "", "", "", "", "", "",
            "2021-11-01T00:00:00", "", "", "calle origen 1", "211", "", "0347", "23", "", "004", "COA", "MEX", "25350");
            // Only the destination RFCs differ from the transfer handler. The location IDs stay
            // the same, so the CantidadTransporta links below still match.
            wrappers.VirtualXML_CartaPorte20AddUbicacion(xml, "Destino", "DE202020", "CTE940531F58", "", "", "", "", "", "",
            "2021-11-01T01:00:00", "", "1", "calle destino 1", "214", "", "0347", "23", "entre av. lazaro cardenas y calle 32", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddUbicacion(xml, "Destino", "DE202021", "FOSM380609Q76", "", "", "", "", "", "",
            "2021-11-01T02:00:00", "", "1", "calle destino 2", "125", "", "0347", "23", "Zorro Abarrotero", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20SetMercancias(xml, "2.0", "XBX", "", "2", "");
            wrappers.VirtualXML_CartaPorte20AddMercancia(xml, "11121900", "", "Mercancia 1", "1.0", "XBX", "", "", "Sí",
            "1266", "4H2", "", "1.0", "", "", "", "", "", "", "", "", "");
            wrappers.VirtualXML_CartaPorte20AddMercanciaCantidadTransporta(xml, "1", "OR101010", "DE202020", "");
            wrappers.VirtualXML_CartaPorte20AddMercancia(xml, "11121900", "", "Mercancia 2", "1.0", "XBX", "", "", "Sí",
            "1266", "4H2", "", "1.0", "", "", "", "", "", "", "", "", "");
            wrappers.VirtualXML_CartaPorte20AddMercanciaCantidadTransporta(xml, "1", "OR101010", "DE202021", "");
            wrappers.VirtualXML_CartaPorte20SetMercanciasAutotransporte(xml, "TPAF01", "NumPermisoSCT", "VL",
            "PLAC892", "2009", "Seguros Atlas", "123456789", "GNP Seguros", "123456789", "ABA Seguros", "", "", "CTR003", "PAX1234", "", "");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(xml, "01", "PEMJ420113SG1", "a234567890", "Lopez Ruiz Pedro",
            "", "", "", "Brisa", "423", "", "0347", "23", "Atras del estadio", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(xml, "02", "PEMJ420113SG1", "", "Torres Mendez Luis", "", "", "PT01", "Padre Lerchundi",
            "523", "", "0347", "23", "", "004", "COA", "MEX", "25350");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFiguraPartesTransporte(xml, "PT02");
            wrappers.VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(xml, "04", "PEMJ420113SG1", "", "", "", "", "", "Otra calle de prueba",
            "45", "", "0347", "23", "", "004", "COA", "MEX", "25350");

            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "DemoCfdi40IngresoCartaPorte20.xml");

            if (ExitCode == 0) //CFDI procesado correctamente
            {
                for (int i = 1; i <= 21; i++)
                {
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wrappers.VirtualXML_Free(xml);
        }


        /**
         * Ejemplo 249: Generar CFDI de Ventas del dia (Global)
         **/
        private void btnVentasDia_Click(object sender, EventArgs e)
        {

            // Daily-sales document: three ticket items to recipient XAXX010101000, named PUBLICO
            // EN GENERAL, with regime 616. It is the only handler here that calls
            // SetInformacionGlobal, and that call comes right after the header.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "DemoIngresoCfdi40VentasDiarias.log");
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");
            // Subtotal 11500.00 = 1000.00 + 500.00 + 10000.00 from the three tickets, and total
            // 13340.00 = 11500.00 + 1840.00 tax.
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "CJZ", "7303", "%cb_date", "99", "CREDITO",
            "11500.00", "0.00", "MXN", "1", "13340.00", "I", "PPD", "07270", "" /*Confirmación*/, "01");
            wrappers.VirtualXML_SetInformacionGlobal_cfdi40(xml, "01", "01", "2022");
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "XAXX010101000", "PUBLICO EN GENERAL",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "S01", "07270", "616" /*Régimen Fiscal Receptor*/);

            //-----Concepto Nº1
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "01010101", "TKT-001", "1", "ACT", "", "Venta", "1000.00", "1000.00", "0.00", "02");
            // Each ticket gets its own tax at rate 0.160000: 1000.00 gives 160.00, 500.00 gives
            // 80.00 and 10000.00 gives 1600.00.
            wrappers.VirtualXML_AddConceptoTraslado_cfdi40(xml, "1000.00", "002", "Tasa", "0.160000", "160.00");
            //-----Concepto Nº2
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "01010101", "TKT-002", "1", "ACT", "", "Venta", "500.00", "500.00", "0.00", "02");
            wrappers.VirtualXML_AddConceptoTraslado_cfdi40(xml, "500.00", "002", "Tasa", "0.160000", "80.00");
            //-----Concepto Nº3
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "01010101", "TKT-003", "1", "ACT", "", "Venta", "10000.00", "10000.00", "0.00", "02");
            wrappers.VirtualXML_AddConceptoTraslado_cfdi40(xml, "10000.00", "002", "Tasa", "0.160000", "1600.00");

            // 1840.00 = 160.00 + 80.00 + 1600.00, the sum of the item taxes. The single summary
            // entry below uses base 11500.00, the sum of the item bases.
            wrappers.VirtualXML_SetImpuestosInfo_cfdi40(xml, "1840.00", "");
            wrappers.VirtualXML_AddTraslado_cfdi40(xml, "002", "Tasa", "0.160000", "1840.00", "11500.00");

            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "DemoIngresoCfdi40VentasDiarias.xml");

            if (ExitCode == 0) //CFDI procesado correctamente
            {
                for (int i = 1; i <= 21; i++)
                {
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wrappers.VirtualXML_Free(xml);
        }

        /**
         * Ejemplo 248: Generar CFDI a Publico en General (menudeo)
         **/
        private void btnPublicoGeneral_Click(object sender, EventArgs e)
        {

            // Same item, amounts and taxes as the basic handler, without related documents. The
            // recipient is XAXX010101000 with a free-text name, use S01, postal code 07270 equal
            // to the expedition place, and regime 616.
            IntPtr xml = wrappers.VirtualXML_NewWithLog("4.0", "DemoIngresoCfdi40PublicoGeneral.log");
            wrappers.VirtualXML_SetVirtualPACInfo(xml, "PAC_USER", "PAC_PASSWORD");
            wrappers.VirtualXML_SetComprobanteInfo_cfdi40(xml, "CJZ", "7303", "%cb_date", "99", "CREDITO",
            "6034.48", "0.00", "MXN", "1", "7000.00", "I", "PPD", "07270", "" /*Confirmación*/, "01");
            wrappers.VirtualXML_SetEmisorInfo_cfdi40(xml, "EKU9003173C9", "ESCUELA KEMPER URGATE", "601", "");
            wrappers.VirtualXML_SetReceptorInfo_cfdi40(xml, "XAXX010101000", "PONER CUALQUIER NOMBRE AQUI",
            "" /*Residencia Fiscal*/, "" /*NumRegIdTrib*/, "S01", "07270", "616" /*Régimen Fiscal Receptor*/);
            wrappers.VirtualXML_AddConcepto_cfdi40(xml, "43211500", "EQU-0025", "1.000",
            "H87", "Computadora", "COMPUTADORA HP PORTATIL", "6034.48", "6034.48", "0.00", "02");
            wrappers.VirtualXML_AddConceptoTraslado_cfdi40(xml, "6034.48", "002", "Tasa",
            "0.160000", "965.52");
            wrappers.VirtualXML_SetImpuestosInfo_cfdi40(xml, "965.52", "");
            wrappers.VirtualXML_AddTraslado_cfdi40(xml, "002", "Tasa", "0.160000", "965.52", "6034.48");

            int ExitCode = wrappers.VirtualXML_ProcesaDocumento(xml, "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "DemoIngresoCfdi40PublicoGeneral.xml");

            if (ExitCode == 0) //CFDI procesado correctamente
            {
                for (int i = 1; i <= 21; i++)
                {
                    string s = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, i));
                    MessageBox.Show(s, string.Format("GetValue [{0}]", i),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                string typeError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 1));
                string msgError = Marshal.PtrToStringUni(wrappers.VirtualXML_GetValue(xml, 2));
                MessageBox.Show("Error en el CFDI: " + msgError, typeError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wrappers.VirtualXML_Free(xml);
        }

        /**
         * Ejemplo 523 CancelaCFDI2022 - Cancelación del UUID proporcionado
         **/
        private void btnCancelaCFDI2022_Click(object sender, EventArgs e)
        {
            // Result and log paths are relative, so they resolve against the process's current
            // directory; the INI is read back after the code is shown.
            string strLog = "CancelaCFDI2022.log";
            string strINI = "CancelaCFDI2022.ini";
            // A single call does the whole cancellation. It takes the account, issuer RFC, reason
            // "02", the UUID and an empty fifth argument. Then come certificate, key and password,
            // the string DEMO, and the two file paths.
            int ExitCode = wrappers.VirtualXML_CancelaCFDI2022SSL("PAC_USER", "EKU9003173C9", "02",
                            "00000000-48f6-45ed-9e96-69afb8adeae0", "", "CSD_EKU9003173C9.cer",
                            "CSD_EKU9003173C9.key", "12345678a", "DEMO", strINI, strLog);
            // Only 201, 202 and 205 get specific messages: 201 and 202 both show as Success and
            // 205 as not found. Any other value sends the user to the results file.
            switch (ExitCode)
            {
                case 201:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}Solicitud de cancelacion recibida exitosamente.", Convert.ToString(ExitCode),
                            Environment.NewLine), "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    }
                case 202:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}UUID Previamente Cancelado.", Convert.ToString(ExitCode),
                            Environment.NewLine), "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    }
                case 205:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}Error, El UUID no existe", Convert.ToString(ExitCode),
                            Environment.NewLine), "NotFounded", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                default:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}Error, consulte el archivo de resultados para mayor informacion",
                            Convert.ToString(ExitCode), Environment.NewLine), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
            }

            // The INI is shown only if it exists, so a call that wrote nothing leaves just the
            // ExitCode box.
            if (File.Exists(strINI))
                MessageBox.Show(File.ReadAllText(strINI), "Archivo de Resultados", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /**
         * Ejemplo 505 ConverterPlusGetStatusCFDI - Revisar si el UUID está vigente, cancelado o en proceso y si el CFDI es o no cancelable
         **/
        private void btnGetStatus_Click(object sender, EventArgs e)
        {
            string strLog = "GetStatusCFDI.log";
            string strINI = "GetStatusCFDI.ini";
            // The status query takes the account, the two RFCs, the total 5000.00 and the UUID,
            // plus the INI and log paths and an empty last argument.
            int ExitCode = wrappers.VirtualXML_GetStatusCFDI("PAC_USER", "AAA010101AAA", "VEME800513DU2",
               "5000.00", "D3DB77B4-C328-4B13-8162-1C0142C73213", strINI, strLog, "");
            // Each code from -3 to 2 has its own message: -3 and -2 are failures, -1 is canceled,
            // and 0 to 2 are valid documents with different cancellation states. Anything else is
            // reported as unexpected.
            switch (ExitCode)
            {
                case -3:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}Error en el proceso.", Convert.ToString(ExitCode),
                            Environment.NewLine), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                case -2:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}CFDI No encontrado", Convert.ToString(ExitCode),
                            Environment.NewLine), "NotFounded", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        break;
                    }
                case -1:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}CFDI Cancelado (Con o sin aceptacion)", Convert.ToString(ExitCode),
                            Environment.NewLine), "Cancelado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    }
                case 0:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}CFDI Vigente, Cancelacion en Proceso (Con o sin aceptacion)", Convert.ToString(ExitCode),
                            Environment.NewLine), "Cancelacion en Proceso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    }
                case 1:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}CFDI Vigente No Cancelable", Convert.ToString(ExitCode),
                            Environment.NewLine), "No Cancelable", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    }
                case 2:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}CFDI Vigente Cancelable (Con o sin aceptacion)", Convert.ToString(ExitCode),
                            Environment.NewLine), "Cancelable", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    }
                default:
                    {
                        MessageBox.Show(string.Format("ExitCode: {0}{1}CFDI ??? valor inesperado", Convert.ToString(ExitCode),
                            Environment.NewLine), "Valor Inesperado", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
            }

            // Shown after the status box whatever the code was, as long as the file exists.
            if (File.Exists(strINI))
                MessageBox.Show(File.ReadAllText(strINI), "Archivo de Resultados", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /**
         * Ejemplo 826 MicroValidaDatosFiscales
         **/
        private void btnValidaDatosFiscales_Click(object sender, EventArgs e)
        {
            // Three independent validations run in sequence, each writing its own INI and LOG
            // pair. They expect different outcomes in turn: 0, then 1, then a negative value.
            int ExitCode = wrappers.VirtualXML_MicroValidaDatosFiscales("YOUR_API_TOKEN", "Microservices", "EKU9003173C9", "TCH850701RM1",
                  "TIENDAS CHEDRAUI", "601", "11950", "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key",
                  "12345678a", "ValidadoOK.INI", "ValidadoOK.LOG", "");
            // A code of 0 counts as fully valid and shows the INI. Any other code shows the LOG
            // instead.
            if (ExitCode == 0)
            {
                MessageBox.Show(File.ReadAllText("ValidadoOK.ini"), "Datos Validados Correctamente",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(File.ReadAllText("ValidadoOK.log"), "Error en validación de datos fiscales",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            ExitCode = wrappers.VirtualXML_MicroValidaDatosFiscales("YOUR_API_TOKEN", "Microservices", "EKU9003173C9", "NWM9709244W4",
                       "WALMART", "601", "11950", "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key",
                       "12345678a", "ValidadoErrorParcial.INI", "ValidadoErrorParcial.LOG", "");
            // A code of 1 is treated as a partial match: the INI and the LOG are shown in one box,
            // separated by a blank line, with a warning icon.
            if (ExitCode == 1)
            {
                string strDatosOK = File.ReadAllText("ValidadoErrorParcial.ini");
                string strDatosError = File.ReadAllText("ValidadoErrorParcial.log");
                MessageBox.Show(strDatosOK + Environment.NewLine + Environment.NewLine + strDatosError,
                    "Datos Proporcionados incorrectos, pero tenemos los datos fiscales correctos",
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // Every code other than 1, including 0, lands here and shows only the LOG.
                MessageBox.Show(File.ReadAllText("ValidadoErrorParcial.log"), "Error en validación de datos fiscales",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            ExitCode = wrappers.VirtualXML_MicroValidaDatosFiscales("YOUR_API_TOKEN", "Microservices", "EKU9003173C9", "FOLR670417KD6",
                       "CARLOS RAMIREZ DIAZ", "605", "07270", "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key",
                       "12345678a", "ValidadoError.INI", "ValidadoError.LOG", "");
            // Only negative codes show anything in this third case; zero or positive returns end
            // the handler without a message.
            if (ExitCode < 0)
            {
                MessageBox.Show("Valor devuelto < 0" + Environment.NewLine +
                Environment.NewLine + File.ReadAllText("ValidadoError.log"),
                    "Error en validación de datos fiscales", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /**
         * Ejemplo 825 MicroConsultaDatosFiscales
         **/
        private void btnConsultaDirectaRfc_Click(object sender, EventArgs e)
        {
            // Looks up the RFC NES220325179 with the token, service name, issuer RFC and signing
            // files. A code of 0 shows the found data from the INI, and any other code shows the
            // LOG.
            int ExitCode = wrappers.VirtualXML_MicroConsultaDatosFiscales("YOUR_API_TOKEN", "Microservices",
              "EKU9003173C9", "NES220325179", "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key",
                  "12345678a", "ConsultaOK.INI", "ConsultaOK.LOG", "");
            if (ExitCode == 0)
            {
                MessageBox.Show(File.ReadAllText("ConsultaOK.ini"), "Datos Fiscales encontrados",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(File.ReadAllText("ConsultaOK.log"), "No tenemos información sobre el RFC",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            // Second lookup, for an RFC whose result is read from its LOG.
            ExitCode = wrappers.VirtualXML_MicroConsultaDatosFiscales("YOUR_API_TOKEN", "Microservices", "EKU9003173C9", "LODJ360912Q76",
                       "CSD_EKU9003173C9.cer", "CSD_EKU9003173C9.key", "12345678a", "ConsultaError.INI", "ConsultaError.LOG", "");
            // The log is shown whatever code the second lookup returned.
            MessageBox.Show(File.ReadAllText("ConsultaError.log"), "No tenemos información sobre el RFC", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Entry point that hosts Form1.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs its UI thread in a single-threaded apartment for COM-based features
        /// such as common dialogs and the clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Called before any control is created so the buttons draw with visual styles, which
            // their UseVisualStyleBackColor setting draws on.
            Application.EnableVisualStyles();
            // Runs the message loop until Form1 closes. Every handler runs on this thread, so each
            // modal box blocks the window until it is dismissed.
            Application.Run(new Form1());
        }
    }
}
