/*
 * Declares the native VirtualXML entry points as static extern methods whose strings are passed by
 * position. A document is built on one IntPtr handle. VirtualXML_NewWithLog creates the handle and
 * every Set and Add call takes it as its first argument. VirtualXML_ProcesaDocumento then
 * processes the document, VirtualXML_GetValue reads its results and VirtualXML_Free releases it,
 * in that order. The cancellation, status and fiscal-data calls take no handle and get their own
 * certificate paths plus output paths named outIni and outLog.
 */
using System;
using System.Runtime.InteropServices;

namespace CSNET
{
    /// <summary>
    /// Binding of the native CFDI 4.0 library VirtualXML: it builds a document on a handle, seals
    /// it with the taxpayer's CSD, has it stamped by the PAC and calls the PAC's and SAT's services.
    /// Strings go as UTF-16; an empty string means the attribute is absent.
    /// </summary>
    class wrappers
    {
        /// <summary>
        /// Bare library name, shared by every import below, so renaming it moves all of them at
        /// once; the runtime's native loader may add the platform's file extension when it probes.
        /// </summary>
        const string Lib = "VirtualXML";

        /// <summary>
        /// The returned handle is unmanaged and the garbage collector does not track it, so each
        /// handle needs exactly one VirtualXML_Free after its last use.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern IntPtr VirtualXML_NewWithLog(string version, string logFile);

        /// <summary>
        /// VirtualXML_ProcesaDocumento has no user or password parameters, so the PAC credentials
        /// can reach it only through the handle and must be set before that call.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetVirtualPACInfo(IntPtr xml, string user, string password);

        /// <summary>
        /// Takes all fifteen root attributes in one call. Parameter names never reach native code,
        /// so two swapped strings still compile and arrive in each other's places. Amounts such as
        /// SubTotal and Total pass as text, so their decimal format is whatever the caller writes.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetComprobanteInfo_cfdi40(IntPtr xml, string Serie, string Folio, string Fecha,
            string FormaPago, string CondicionesDePago, string SubTotal, string Descuento, string Moneda, string TipoCambio,
            string Total, string TipoDeComprobante, string MetodoPago, string LugarExpedicion, string Confirmacion, string Exportacion);

        /// <summary>
        /// Año is a legal C# identifier despite the ñ, and since names are not marshalled it has no
        /// effect on the call. StampTests expects the written InformacionGlobal to carry the year
        /// given here.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetInformacionGlobal_cfdi40(IntPtr xml, string Periodicidad, string Meses, string Año);

        /// <summary>
        /// One TipoRelacion with ten UUID slots; a group with fewer UUIDs passes the rest empty.
        /// StampTests expects two CfdiRelacionados groups, holding four and two UUIDs.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddCfdiRelacionados_cfdi40(IntPtr xml, string TipoRelacion, string UUID1, string UUID2,
            string UUID3, string UUID4, string UUID5, string UUID6, string UUID7, string UUID8, string UUID9, string UUID10);

        /// <summary>
        /// Takes one UUID and no TipoRelacion, so it cannot start a group itself; where it lands is
        /// fixed by the handle's state, not by any argument.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddCfdiRelacionado_cfdi40(IntPtr xml, string UUID);

        /// <summary>
        /// Like every setter here it returns void, so a bad value can only surface later, through
        /// VirtualXML_ProcesaDocumento's int result or the values GetValue reads.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetEmisorInfo_cfdi40(IntPtr xml, string Rfc, string Nombre, string RegimenFiscal,
            string FacAtrAdquirente);

        /// <summary>
        /// ResidenciaFiscal and NumRegIdTrib sit third and fourth, so a domestic receptor passes
        /// two empty strings there rather than shifting UsoCFDI and later values left.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetReceptorInfo_cfdi40(IntPtr xml, string Rfc, string Nombre, string ResidenciaFiscal,
            string NumRegIdTrib, string UsoCFDI, string DomicilioFiscalReceptor, string RegimenFiscalReceptor);

        /// <summary>
        /// The concept tax calls that follow carry no concept reference, so they can only attach by
        /// call order, after the concept they belong to.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddConcepto_cfdi40(IntPtr xml, string ClaveProdServ, string NoIdentificacion,
            string Cantidad, string ClaveUnidad, string Unidad, string Descripcion, string ValorUnitario, string Importe,
            string Descuento, string ObjetoImp);

        /// <summary>
        /// Concept-level traslado with Base first. The Carta Porte ingreso test expects a concept's
        /// Traslados element before its Retenciones.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddConceptoTraslado_cfdi40(IntPtr xml, string Base, string Impuesto, string TipoFactor,
            string TasaOCuota, string Importe);

        /// <summary>
        /// Same five strings in the same order as the traslado call; only the entry point tells
        /// them apart, so calling the wrong one compiles and files the tax in the other group.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddConceptoRetencion_cfdi40(IntPtr xml, string Base, string Impuesto, string TipoFactor,
            string TasaOCuota, string Importe);

        /// <summary>
        /// Nothing on this side sums the concept taxes, so keeping these two totals consistent with
        /// them is the caller's job.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetImpuestosInfo_cfdi40(IntPtr xml, string TotalImpuestosTrasladados,
            string TotalImpuestosRetenidos);

        /// <summary>
        /// Takes only Impuesto and Importe, with no Base, TipoFactor or TasaOCuota, unlike the
        /// document-level traslado below.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddRetencion_cfdi40(IntPtr xml, string Impuesto, string Importe);

        /// <summary>
        /// Base comes last here but first in the concept-level call, so copying an argument list
        /// between the two shifts every value by one place.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_AddTraslado_cfdi40(IntPtr xml, string Impuesto, string TipoFactor, string TasaOCuota,
            string Importe, string Base);

        /// <summary>
        /// The Nomina12 calls after this take no node reference, so their place comes from the
        /// handle. ComplementTests expects TotalPercepciones 8628.40, four percepciones, five
        /// deducciones and one otro pago.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetNomina12(IntPtr xml, string TipoNomina, string FechaPago, string FechaInicialPago,
            string FechaFinalPago, string NumDiasPagados, string TotalPercepciones, string TotalDeducciones, string TotalOtrosPagos);

        /// <summary>
        /// RegistroPatronal is the second string; ComplementTests finds its value both in the
        /// written Emisor and in the sealed string.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12SetEmisor(IntPtr xml, string Curp, string RegistroPatronal, string RfcPatronOrigen,
            string OrigenRecurso, string MontoRecursoPropio);

        /// <summary>
        /// Eighteen positional strings: leaving one out is a compile error, but a swapped pair is
        /// not.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12SetReceptor(IntPtr xml, string Curp, string NumSeguridadSocial,
            string FechaInicioRelLaboral, string Antigüedad, string TipoContrato, string Sindicalizado, string TipoJornada,
            string TipoRegimen, string NumEmpleado, string Departamento, string Puesto, string RiesgoPuesto, string PeriodicidadPago,
            string Banco, string CuentaBancaria, string SalarioBaseCotApor, string SalarioDiarioIntegrado, string ClaveEntFed);

        /// <summary>
        /// Group totals, set separately from the single entries added with
        /// VirtualXML_Nomina12AddPercepcion; nothing here derives them from those entries.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12SetPercepciones(IntPtr xml, string TotalSueldos, string TotalSeparacionIndemnizacion,
            string TotalJubilacionPensionRetiro, string TotalGravado, string TotalExento);

        /// <summary>
        /// Eleven strings for one percepcion and its optional detail fields; unused fields pass
        /// empty so they are left out.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12AddPercepcion(IntPtr xml, string TipoPercepcion, string Clave, string Concepto,
            string ImporteGravado, string ImporteExento, string ValorMercado, string PrecioAlOtorgarse, string Dias, string TipoHoras,
            string HorasExtra, string ImportePagado);

        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12SetDeducciones(IntPtr xml, string TotalOtrasDeducciones, string TotalImpuestosRetenidos);

        /// <summary>
        /// One deduccion per call; the payroll sample in ComplementTests yields five.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12AddDeduccion(IntPtr xml, string TipoDeduccion, string Clave, string Concepto,
            string Importe);

        /// <summary>
        /// ComplementTests reads SubsidioCausado, 0.00 in the sample, from a SubsidioAlEmpleo child
        /// of OtroPago, not from OtroPago itself.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Nomina12AddOtroPago(IntPtr xml, string TipoOtroPago, string Clave, string Concepto,
            string Importe, string SaldoAFavor, string Año, string RemanenteSalFav, string SubsidioCausado);

        /// <summary>
        /// Fixed slots for IVA bases and amounts at three rates plus an exento base, then
        /// MontoTotalPagos, which ComplementTests expects as 21600.00 for the two sample payments.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetPagos20(IntPtr xml, string TotalRetencionesIVA, string TotalRetencionesISR,
            string TotalRetencionesIEPS, string TotalTrasladosBaseIVA16, string TotalTrasladosImpuestoIVA16,
            string TotalTrasladosBaseIVA8, string TotalTrasladosImpuestoIVA8, string TotalTrasladosBaseIVA0,
            string TotalTrasladosImpuestoIVA0, string TotalTrasladosBaseIVAExento, string MontoTotalPagos);

        /// <summary>
        /// The related-document and tax calls below carry no payment reference, so they must follow
        /// the payment they belong to. Bank and chain fields after Monto pass empty when unused.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Pagos20AddPago(IntPtr xml, string FechaPago, string FormaDePagoP, string MonedaP,
            string TipoCambioP, string Monto, string NumOperacion, string RfcEmisorCtaOrd, string NomBancoOrdExt, string CtaOrdenante,
            string RfcEmisorCtaBen, string CtaBeneficiario, string TipoCadPago, string CertPago, string CadPago, string SelloPago);

        /// <summary>
        /// ImpSaldoAnt, ImpPagado and ImpSaldoInsoluto travel separately, and nothing here derives
        /// one from the others.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Pagos20AddPagoDoctoRelacionado(IntPtr xml, string IdDocumento, string Serie, string Folio,
            string MonedaDR, string EquivalenciaDR, string NumParcialidad, string ImpSaldoAnt, string ImpPagado,
            string ImpSaldoInsoluto, string ObjetoImpDR);

        /// <summary>
        /// ComplementTests expects each payment's ImporteDR to equal its ImporteP: 1379.31 for the
        /// first and 1600.00 for the second.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Pagos20AddPagoDoctoRelacionadoTrasladoDR(IntPtr xml, string BaseDR, string ImpuestoDR,
            string TipoFactorDR, string TasaOCuotaDR, string ImporteDR);

        /// <summary>
        /// Payment-level tax line, which by call order goes to the payment added last before it.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Pagos20AddPagoImpuestosPTrasladoP(IntPtr xml, string BaseP, string ImpuestoP,
            string TipoFactorP, string TasaOCuotaP, string ImporteP);

        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_SetCartaPorte20(IntPtr xml, string TranspInternac, string EntradaSalidaMerc,
            string PaisOrigenDestino, string ViaEntradaSalida, string TotalDistRec);

        /// <summary>
        /// Twenty-two strings: twelve location fields, then ten address fields from Calle to
        /// CodigoPostal. ComplementTests expects each of three Ubicacion elements to carry a
        /// Domicilio.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20AddUbicacion(IntPtr xml, string TipoUbicacion, string IDUbicacion,
            string RFCRemitenteDestinatario, string NombreRemitenteDestinatario, string NumRegIdTrib, string ResidenciaFiscal,
            string NumEstacion, string NombreEstacion, string NavegacionTrafico, string FechaHoraSalidaLlegada, string TipoEstacion,
            string DistanciaRecorrida, string Calle, string NumeroExterior, string NumeroInterior, string Colonia, string Localidad,
            string Referencia, string Municipio, string Estado, string Pais, string CodigoPostal);

        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20SetMercancias(IntPtr xml, string PesoBrutoTotal, string UnidadPeso,
            string PesoNetoTotal, string NumTotalMercancias, string CargoPorTasacion);

        /// <summary>
        /// Twenty-one strings; PesoEnKg and ValorMercancia sit in the middle and the weight detail
        /// from UnidadPesoMerc to NumPiezas at the end.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20AddMercancia(IntPtr xml, string BienesTransp, string ClaveSTCC,
            string Descripcion, string Cantidad, string ClaveUnidad, string Unidad, string Dimensiones, string MaterialPeligroso,
            string CveMaterialPeligroso, string Embalaje, string DescripEmbalaje, string PesoEnKg, string ValorMercancia,
            string Moneda, string FraccionArancelaria, string UUIDComercioExt, string UnidadPesoMerc, string PesoBruto,
            string PesoNeto, string PesoTara, string NumPiezas);

        /// <summary>
        /// Has no merchandise reference, so it follows the AddMercancia it belongs to.
        /// ComplementTests expects both items to leave OR101010, one to DE202020 and the other to
        /// DE202021.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20AddMercanciaCantidadTransporta(IntPtr xml, string Cantidad, string IDOrigen,
            string IDDestino, string CvesTransporte);

        /// <summary>
        /// Vehicle, insurance and two trailer slots, SubTipoRem/Placa and SubTipoRem2/Placa2.
        /// ComplementTests expects the children in the order IdentificacionVehicular, Seguros,
        /// Remolques, with one Remolque.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20SetMercanciasAutotransporte(IntPtr xml, string PermSCT, string NumPermisoSCT,
            string ConfigVehicular, string PlacaVM, string AnioModeloVM, string AseguraRespCivil, string PolizaRespCivil,
            string AseguraMedAmbiente, string PolizaMedAmbiente, string AseguraCarga, string PolizaCarga, string PrimaSeguro,
            string SubTipoRem, string Placa, string SubTipoRem2, string Placa2);

        /// <summary>
        /// One figure with its address. The PartesTransporte call below names no figure, so it
        /// attaches by call order; ComplementTests expects the second of three figures to list PT01
        /// and PT02.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(IntPtr xml, string TipoFigura, string RFCFigura,
            string NumLicencia, string NombreFigura, string NumRegIdTribFigura, string ResidenciaFiscalFigura, string ParteTransporte,
            string Calle, string NumeroExterior, string NumeroInterior, string Colonia, string Localidad, string Referencia,
            string Municipio, string Estado, string Pais, string CodigoPostal);

        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_CartaPorte20AddFiguraTransporteTiposFiguraPartesTransporte(IntPtr xml, string ParteTransporte);

        /// <summary>
        /// The CSD goes in as file paths plus the password, not as loaded bytes. WindowTest puts
        /// those files in the working folder. With a wrong password, StampTests expects one error
        /// box and no outXmlFile.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern int VirtualXML_ProcesaDocumento(IntPtr xml, string cerFile, string keyFile, string keyPassword,
            string outXmlFile);

        /// <summary>
        /// An IntPtr return leaves the string's memory with the library; a string return type would
        /// make the marshaller free it. The tests read 21 values labelled GetValue [1] to [21]: the
        /// first reads OK, the fifth is the text the Sello verifies over, and the ninth is the
        /// stamp's UUID.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern IntPtr VirtualXML_GetValue(IntPtr xml, int index);

        /// <summary>
        /// After this the handle dangles, so read every needed value before freeing and pass the
        /// IntPtr nowhere afterwards.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern void VirtualXML_Free(IntPtr xml);

        /// <summary>
        /// ServiceTests shows the window reporting exit code 201 on a first cancellation and 202 on
        /// a repeat of the same UUID.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern int VirtualXML_CancelaCFDI2022SSL(string user, string rfcEmisor, string motivo, string uuid,
            string folioSustitucion, string cer, string key, string keyPassword, string serverMode, string outIni, string outLog);

        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern int VirtualXML_GetStatusCFDI(string user, string rfcEmisor, string rfcReceptor, string total,
            string uuid, string outIni, string outLog, string reserved);

        /// <summary>
        /// ServiceTests shows three outcomes: data that matches, data that differs with the
        /// registered values returned, and an unregistered RFC.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern int VirtualXML_MicroValidaDatosFiscales(string token, string server, string rfcEmisor, string rfc,
            string nombre, string regimenFiscal, string codigoPostal, string cer, string key, string keyPassword, string outIni,
            string outLog, string reserved);

        /// <summary>
        /// Unlike the validation call, this takes no name, regimen or postal code, only the RFC to
        /// look up.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Unicode)]
        public static extern int VirtualXML_MicroConsultaDatosFiscales(string token, string server, string rfcEmisor, string rfc,
            string cer, string key, string keyPassword, string outIni, string outLog, string reserved);
    }
}
