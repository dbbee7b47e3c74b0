/*
 * Stand-in for the native CFDI 4.0 library VirtualXML and for the PAC's and SAT's services
 * behind it, which can't be had here. Built into libVirtualXML.so beside CSNET.exe (stubs.targets).
 *
 * It builds the document as an XML tree from the calls, seals it with the taxpayer's CSD
 * (RSA SHA-256 over the cadena original), stamps it as a stand-in PAC with its own certificate
 * and key (pac.cer and pac.pem in the working folder), records the stamped document in
 * cfdi.txt and writes the XML. The services (cancel, status, fiscal data) answer from the
 * records cfdi.txt and padron.txt in the working folder, which stand in for the PAC's and the
 * SAT's. Strings come and go as UTF-16; an empty one means "absent".
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <strings.h>
#include <string.h>
#include <time.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/rand.h>
#include <openssl/x509.h>

typedef const unsigned short *W;

typedef struct Node {
    char *name;
    int rank; /* place among its siblings: lower first, equal ranks in the order added */
    int n;
    char **key, **val;
    struct Node *kid, *next;
} Node;

typedef struct {
    Node *root;
    char *log, *pacUser;
    char *slot[22];
    unsigned short *wslot[22];
} Doc;

/* ---- strings ---- */

static char *u8(W s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    char *o = malloc(n * 3 + 1), *p = o;
    for (size_t i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            *p++ = c;
        else if (c < 0x800)
            *p++ = 0xC0 | c >> 6, *p++ = 0x80 | (c & 63);
        else if (c < 0x10000)
            *p++ = 0xE0 | c >> 12, *p++ = 0x80 | (c >> 6 & 63), *p++ = 0x80 | (c & 63);
        else
            *p++ = 0xF0 | c >> 18, *p++ = 0x80 | (c >> 12 & 63), *p++ = 0x80 | (c >> 6 & 63), *p++ = 0x80 | (c & 63);
    }
    *p = 0;
    return o;
}

static unsigned short *u16(const char *s)
{
    unsigned short *o = malloc((strlen(s) + 1) * 2), *p = o;
    const unsigned char *q = (const unsigned char *)s;
    while (*q) {
        unsigned c = *q++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && *q)
            c = c << 6 | (*q++ & 63);
        if (c >= 0x10000)
            c -= 0x10000, *p++ = 0xD800 | c >> 10, *p++ = 0xDC00 | (c & 0x3FF);
        else
            *p++ = c;
    }
    *p = 0;
    return o;
}

/* UTF-8 copy of a call's argument; the last 32 stay valid */
static const char *arg(W s)
{
    static char *ring[32];
    static int i;
    free(ring[i]);
    ring[i] = u8(s);
    const char *r = ring[i];
    i = (i + 1) % 32;
    return r;
}

static char *now(char *buf)
{
    time_t t = time(NULL);
    strftime(buf, 20, "%Y-%m-%dT%H:%M:%S", localtime(&t));
    return buf;
}

static void logline(const char *path, const char *fmt, ...)
{
    FILE *f = path && *path ? fopen(path, "a") : NULL;
    if (!f)
        return;
    char t[20];
    va_list a;
    va_start(a, fmt);
    fprintf(f, "%s ", now(t));
    vfprintf(f, fmt, a);
    fputc('\n', f);
    va_end(a);
    fclose(f);
}

/* ---- the element tree ---- */

static Node *add(Node *parent, const char *name, int rank)
{
    if (!parent)
        return NULL;
    Node *n = calloc(1, sizeof *n), **p = &parent->kid;
    n->name = strdup(name);
    n->rank = rank;
    while (*p && (*p)->rank <= rank)
        p = &(*p)->next;
    n->next = *p;
    *p = n;
    return n;
}

/* the last child of that name, or NULL */
static Node *kid(Node *parent, const char *name)
{
    Node *found = NULL;
    for (Node *k = parent ? parent->kid : NULL; k; k = k->next)
        if (!strcmp(k->name, name))
            found = k;
    return found;
}

static Node *one(Node *parent, const char *name, int rank)
{
    Node *k = kid(parent, name);
    return k ? k : add(parent, name, rank);
}

static void set(Node *n, const char *key, const char *val)
{
    for (int i = 0; i < n->n; i++)
        if (!strcmp(n->key[i], key)) {
            free(n->val[i]);
            n->val[i] = strdup(val);
            return;
        }
    n->key = realloc(n->key, (n->n + 1) * sizeof *n->key);
    n->val = realloc(n->val, (n->n + 1) * sizeof *n->val);
    n->key[n->n] = strdup(key);
    n->val[n->n++] = strdup(val);
}

static const char *get(Node *n, const char *key)
{
    for (int i = 0; n && i < n->n; i++)
        if (!strcmp(n->key[i], key))
            return n->val[i];
    return "";
}

/* Sets the attributes named in the space-separated list from vals, leaving out empty values. */
static void attrs(Node *n, const char *names, W *vals)
{
    char name[64];
    for (const char *p = names; n && *p; vals++) {
        size_t len = strcspn(p, " ");
        memcpy(name, p, len);
        name[len] = 0;
        p += len + (p[len] == ' ');
        if (*vals && **vals)
            set(n, name, arg(*vals));
    }
}

static Node *el(Node *parent, const char *name, int rank, const char *names, W *vals)
{
    Node *n = add(parent, name, rank);
    attrs(n, names, vals);
    return n;
}

/* A child element that is made only when one of its values is given */
static Node *opt(Node *parent, const char *name, int rank, const char *names, W *vals)
{
    int count = 1;
    for (const char *p = names; *p; p++)
        count += *p == ' ';
    for (int i = 0; i < count; i++)
        if (vals[i] && *vals[i])
            return el(parent, name, rank, names, vals);
    return NULL;
}

static void drop(Node *n)
{
    while (n) {
        Node *next = n->next;
        drop(n->kid);
        for (int i = 0; i < n->n; i++)
            free(n->key[i]), free(n->val[i]);
        free(n->key), free(n->val), free(n->name), free(n);
        n = next;
    }
}

static const char *spaces[][2] = {
    {"cfdi", "http://www.sat.gob.mx/cfd/4"},
    {"nomina12", "http://www.sat.gob.mx/nomina12"},
    {"pago20", "http://www.sat.gob.mx/Pagos20"},
    {"cartaporte20", "http://www.sat.gob.mx/CartaPorte20"},
    {"tfd", "http://www.sat.gob.mx/TimbreFiscalDigital"},
};

static int uses(Node *n, const char *prefix)
{
    size_t len = strlen(prefix);
    for (; n; n = n->next)
        if ((!strncmp(n->name, prefix, len) && n->name[len] == ':') || uses(n->kid, prefix))
            return 1;
    return 0;
}

static void escaped(FILE *f, const char *s)
{
    for (; *s; s++)
        switch (*s) {
        case '&': fputs("&amp;", f); break;
        case '<': fputs("&lt;", f); break;
        case '>': fputs("&gt;", f); break;
        case '"': fputs("&quot;", f); break;
        default: fputc(*s, f);
        }
}

static void write_node(FILE *f, Node *n, int depth)
{
    fprintf(f, "%*s<%s", depth * 2, "", n->name);
    for (size_t i = 0; !depth && i < sizeof spaces / sizeof *spaces; i++)
        if (uses(n, spaces[i][0]))
            fprintf(f, " xmlns:%s=\"%s\"", spaces[i][0], spaces[i][1]);
    for (int i = 0; i < n->n; i++) {
        fprintf(f, " %s=\"", n->key[i]);
        escaped(f, n->val[i]);
        fputc('"', f);
    }
    if (!n->kid) {
        fputs("/>\n", f);
        return;
    }
    fputs(">\n", f);
    for (Node *k = n->kid; k; k = k->next)
        write_node(f, k, depth + 1);
    fprintf(f, "%*s</%s>\n", depth * 2, "", n->name);
}

/* The values of all attributes present, in document order, Sello and Certificado left out */
static void cadena(FILE *f, Node *n)
{
    for (; n; n = n->next) {
        for (int i = 0; i < n->n; i++)
            if (strcmp(n->key[i], "Sello") && strcmp(n->key[i], "Certificado"))
                fprintf(f, "|%s", n->val[i]);
        cadena(f, n->kid);
    }
}

/* ---- certificates and signatures ---- */

static char *b64(const unsigned char *p, int n)
{
    char *o = malloc(4 * ((n + 2) / 3) + 1);
    EVP_EncodeBlock((unsigned char *)o, p, n);
    return o;
}

static char *sign(EVP_PKEY *k, const char *s)
{
    EVP_MD_CTX *c = EVP_MD_CTX_new();
    unsigned char sig[1024];
    size_t n = sizeof sig;
    char *o = NULL;
    if (EVP_DigestSignInit(c, NULL, EVP_sha256(), NULL, k) == 1
        && EVP_DigestSign(c, sig, &n, (const unsigned char *)s, strlen(s)) == 1)
        o = b64(sig, n);
    EVP_MD_CTX_free(c);
    return o;
}

/* The NoCertificado: the digits that the certificate's serial encodes */
static void serial(X509 *x, char *out)
{
    BIGNUM *bn = ASN1_INTEGER_to_BN(X509_get0_serialNumber(x), NULL);
    int n = BN_num_bytes(bn) < 64 ? BN_bn2bin(bn, (unsigned char *)out) : 0;
    out[n] = 0;
    BN_free(bn);
}

static void subject(X509 *x, int nid, char *out)
{
    if (X509_NAME_get_text_by_NID(X509_get_subject_name(x), nid, out, 256) < 0)
        *out = 0;
}

static void validity(const ASN1_TIME *t, char *out)
{
    struct tm tm;
    if (ASN1_TIME_to_tm(t, &tm) == 1)
        strftime(out, 20, "%Y-%m-%dT%H:%M:%S", &tm);
    else
        *out = 0;
}

/* Loads a CSD (DER certificate, encrypted PKCS#8 DER key) and checks that the two are a pair.
   Returns NULL, or the error's name with what failed in msg. */
static const char *load_csd(const char *cer, const char *key, const char *pass, X509 **x, EVP_PKEY **k, char *msg)
{
    BIO *b = BIO_new_file(cer, "rb");
    *x = b ? d2i_X509_bio(b, NULL) : NULL;
    BIO_free(b);
    *k = NULL;
    if (!*x)
        return snprintf(msg, 600, "No se pudo leer el certificado '%s'", cer), "ErrorCertificado";
    b = BIO_new_file(key, "rb");
    if (!b)
        return snprintf(msg, 600, "No se encontro la llave privada '%s'", key), "ErrorLlavePrivada";
    *k = d2i_PKCS8PrivateKey_bio(b, NULL, NULL, (void *)pass);
    BIO_free(b);
    if (!*k)
        return snprintf(msg, 600, "No se pudo abrir la llave privada '%s': la contrasena es incorrecta o el archivo no es una llave cifrada", key), "ErrorContrasena";
    if (X509_check_private_key(*x, *k) != 1)
        return snprintf(msg, 600, "El certificado '%s' y la llave privada '%s' no son pareja", cer, key), "ErrorParCSD";
    return NULL;
}

/* ---- the document ---- */

static Node *complemento(Doc *d) { return one(d->root, "cfdi:Complemento", 7); }

static void slot(Doc *d, int i, const char *s)
{
    free(d->slot[i]);
    d->slot[i] = strdup(s ? s : "");
}

Doc *VirtualXML_NewWithLog(W version, W logFile)
{
    Doc *d = calloc(1, sizeof *d);
    d->root = calloc(1, sizeof *d->root);
    d->root->name = strdup("cfdi:Comprobante");
    attrs(d->root, "Version", &version);
    d->log = u8(logFile);
    d->pacUser = strdup("");
    for (int i = 1; i <= 21; i++)
        slot(d, i, "");
    logline(d->log, "Nuevo comprobante, version %s", get(d->root, "Version"));
    return d;
}

void VirtualXML_SetVirtualPACInfo(Doc *d, W user, W password)
{
    free(d->pacUser);
    d->pacUser = u8(user);
}

void VirtualXML_SetComprobanteInfo_cfdi40(Doc *d, W Serie, W Folio, W Fecha, W FormaPago, W CondicionesDePago,
    W SubTotal, W Descuento, W Moneda, W TipoCambio, W Total, W TipoDeComprobante, W MetodoPago, W LugarExpedicion,
    W Confirmacion, W Exportacion)
{
    W v[] = {Serie, Folio, Fecha, FormaPago, CondicionesDePago, SubTotal, Descuento, Moneda, TipoCambio, Total,
        TipoDeComprobante, MetodoPago, LugarExpedicion, Confirmacion, Exportacion};
    attrs(d->root, "Serie Folio Fecha FormaPago CondicionesDePago SubTotal Descuento Moneda TipoCambio Total "
        "TipoDeComprobante MetodoPago LugarExpedicion Confirmacion Exportacion", v);
}

void VirtualXML_SetInformacionGlobal_cfdi40(Doc *d, W Periodicidad, W Meses, W Anio)
{
    W v[] = {Periodicidad, Meses, Anio};
    attrs(one(d->root, "cfdi:InformacionGlobal", 1), "Periodicidad Meses Año", v);
}

void VirtualXML_AddCfdiRelacionados_cfdi40(Doc *d, W TipoRelacion, W UUID1, W UUID2, W UUID3, W UUID4, W UUID5,
    W UUID6, W UUID7, W UUID8, W UUID9, W UUID10)
{
    W v[] = {UUID1, UUID2, UUID3, UUID4, UUID5, UUID6, UUID7, UUID8, UUID9, UUID10};
    Node *g = el(d->root, "cfdi:CfdiRelacionados", 2, "TipoRelacion", &TipoRelacion);
    for (int i = 0; i < 10; i++)
        opt(g, "cfdi:CfdiRelacionado", 0, "UUID", v + i);
}

void VirtualXML_AddCfdiRelacionado_cfdi40(Doc *d, W UUID)
{
    opt(one(d->root, "cfdi:CfdiRelacionados", 2), "cfdi:CfdiRelacionado", 0, "UUID", &UUID);
}

void VirtualXML_SetEmisorInfo_cfdi40(Doc *d, W Rfc, W Nombre, W RegimenFiscal, W FacAtrAdquirente)
{
    W v[] = {Rfc, Nombre, RegimenFiscal, FacAtrAdquirente};
    attrs(one(d->root, "cfdi:Emisor", 3), "Rfc Nombre RegimenFiscal FacAtrAdquirente", v);
}

void VirtualXML_SetReceptorInfo_cfdi40(Doc *d, W Rfc, W Nombre, W ResidenciaFiscal, W NumRegIdTrib, W UsoCFDI,
    W DomicilioFiscalReceptor, W RegimenFiscalReceptor)
{
    W v[] = {Rfc, Nombre, ResidenciaFiscal, NumRegIdTrib, UsoCFDI, DomicilioFiscalReceptor, RegimenFiscalReceptor};
    attrs(one(d->root, "cfdi:Receptor", 4),
        "Rfc Nombre ResidenciaFiscal NumRegIdTrib UsoCFDI DomicilioFiscalReceptor RegimenFiscalReceptor", v);
}

void VirtualXML_AddConcepto_cfdi40(Doc *d, W ClaveProdServ, W NoIdentificacion, W Cantidad, W ClaveUnidad, W Unidad,
    W Descripcion, W ValorUnitario, W Importe, W Descuento, W ObjetoImp)
{
    W v[] = {ClaveProdServ, NoIdentificacion, Cantidad, ClaveUnidad, Unidad, Descripcion, ValorUnitario, Importe,
        Descuento, ObjetoImp};
    el(one(d->root, "cfdi:Conceptos", 5), "cfdi:Concepto", 0, "ClaveProdServ NoIdentificacion Cantidad ClaveUnidad "
        "Unidad Descripcion ValorUnitario Importe Descuento ObjetoImp", v);
}

/* A tax of the last concepto: Traslados come before Retenciones */
static void concepto_tax(Doc *d, const char *group, int rank, const char *name, W *v)
{
    Node *c = kid(kid(d->root, "cfdi:Conceptos"), "cfdi:Concepto");
    el(one(one(c, "cfdi:Impuestos", 1), group, rank), name, 0, "Base Impuesto TipoFactor TasaOCuota Importe", v);
}

void VirtualXML_AddConceptoTraslado_cfdi40(Doc *d, W Base, W Impuesto, W TipoFactor, W TasaOCuota, W Importe)
{
    W v[] = {Base, Impuesto, TipoFactor, TasaOCuota, Importe};
    concepto_tax(d, "cfdi:Traslados", 1, "cfdi:Traslado", v);
}

void VirtualXML_AddConceptoRetencion_cfdi40(Doc *d, W Base, W Impuesto, W TipoFactor, W TasaOCuota, W Importe)
{
    W v[] = {Base, Impuesto, TipoFactor, TasaOCuota, Importe};
    concepto_tax(d, "cfdi:Retenciones", 2, "cfdi:Retencion", v);
}

/* The document's Impuestos: Retenciones come before Traslados */
void VirtualXML_SetImpuestosInfo_cfdi40(Doc *d, W TotalImpuestosTrasladados, W TotalImpuestosRetenidos)
{
    W v[] = {TotalImpuestosTrasladados, TotalImpuestosRetenidos};
    attrs(one(d->root, "cfdi:Impuestos", 6), "TotalImpuestosTrasladados TotalImpuestosRetenidos", v);
}

void VirtualXML_AddRetencion_cfdi40(Doc *d, W Impuesto, W Importe)
{
    W v[] = {Impuesto, Importe};
    el(one(one(d->root, "cfdi:Impuestos", 6), "cfdi:Retenciones", 1), "cfdi:Retencion", 0, "Impuesto Importe", v);
}

void VirtualXML_AddTraslado_cfdi40(Doc *d, W Impuesto, W TipoFactor, W TasaOCuota, W Importe, W Base)
{
    W v[] = {Impuesto, TipoFactor, TasaOCuota, Importe, Base};
    el(one(one(d->root, "cfdi:Impuestos", 6), "cfdi:Traslados", 2), "cfdi:Traslado", 0,
        "Impuesto TipoFactor TasaOCuota Importe Base", v);
}

/* ---- Nómina 1.2 ---- */

static Node *nomina(Doc *d) { return one(complemento(d), "nomina12:Nomina", 0); }

void VirtualXML_SetNomina12(Doc *d, W TipoNomina, W FechaPago, W FechaInicialPago, W FechaFinalPago,
    W NumDiasPagados, W TotalPercepciones, W TotalDeducciones, W TotalOtrosPagos)
{
    W v[] = {TipoNomina, FechaPago, FechaInicialPago, FechaFinalPago, NumDiasPagados, TotalPercepciones,
        TotalDeducciones, TotalOtrosPagos};
    set(nomina(d), "Version", "1.2");
    attrs(nomina(d), "TipoNomina FechaPago FechaInicialPago FechaFinalPago NumDiasPagados TotalPercepciones "
        "TotalDeducciones TotalOtrosPagos", v);
}

void VirtualXML_Nomina12SetEmisor(Doc *d, W Curp, W RegistroPatronal, W RfcPatronOrigen, W OrigenRecurso,
    W MontoRecursoPropio)
{
    W v[] = {Curp, RegistroPatronal, RfcPatronOrigen, OrigenRecurso, MontoRecursoPropio};
    Node *e = one(nomina(d), "nomina12:Emisor", 1);
    attrs(e, "Curp RegistroPatronal RfcPatronOrigen", v);
    opt(e, "nomina12:EntidadSNCF", 0, "OrigenRecurso MontoRecursoPropio", v + 3);
}

void VirtualXML_Nomina12SetReceptor(Doc *d, W Curp, W NumSeguridadSocial, W FechaInicioRelLaboral, W Antiguedad,
    W TipoContrato, W Sindicalizado, W TipoJornada, W TipoRegimen, W NumEmpleado, W Departamento, W Puesto,
    W RiesgoPuesto, W PeriodicidadPago, W Banco, W CuentaBancaria, W SalarioBaseCotApor, W SalarioDiarioIntegrado,
    W ClaveEntFed)
{
    W v[] = {Curp, NumSeguridadSocial, FechaInicioRelLaboral, Antiguedad, TipoContrato, Sindicalizado, TipoJornada,
        TipoRegimen, NumEmpleado, Departamento, Puesto, RiesgoPuesto, PeriodicidadPago, Banco, CuentaBancaria,
        SalarioBaseCotApor, SalarioDiarioIntegrado, ClaveEntFed};
    attrs(one(nomina(d), "nomina12:Receptor", 2), "Curp NumSeguridadSocial FechaInicioRelLaboral Antigüedad "
        "TipoContrato Sindicalizado TipoJornada TipoRegimen NumEmpleado Departamento Puesto RiesgoPuesto "
        "PeriodicidadPago Banco CuentaBancaria SalarioBaseCotApor SalarioDiarioIntegrado ClaveEntFed", v);
}

void VirtualXML_Nomina12SetPercepciones(Doc *d, W TotalSueldos, W TotalSeparacionIndemnizacion,
    W TotalJubilacionPensionRetiro, W TotalGravado, W TotalExento)
{
    W v[] = {TotalSueldos, TotalSeparacionIndemnizacion, TotalJubilacionPensionRetiro, TotalGravado, TotalExento};
    attrs(one(nomina(d), "nomina12:Percepciones", 3),
        "TotalSueldos TotalSeparacionIndemnizacion TotalJubilacionPensionRetiro TotalGravado TotalExento", v);
}

void VirtualXML_Nomina12AddPercepcion(Doc *d, W TipoPercepcion, W Clave, W Concepto, W ImporteGravado,
    W ImporteExento, W ValorMercado, W PrecioAlOtorgarse, W Dias, W TipoHoras, W HorasExtra, W ImportePagado)
{
    W v[] = {TipoPercepcion, Clave, Concepto, ImporteGravado, ImporteExento, ValorMercado, PrecioAlOtorgarse, Dias,
        TipoHoras, HorasExtra, ImportePagado};
    Node *p = el(one(nomina(d), "nomina12:Percepciones", 3), "nomina12:Percepcion", 0,
        "TipoPercepcion Clave Concepto ImporteGravado ImporteExento", v);
    opt(p, "nomina12:AccionesOTitulos", 1, "ValorMercado PrecioAlOtorgarse", v + 5);
    opt(p, "nomina12:HorasExtra", 2, "Dias TipoHoras HorasExtra ImportePagado", v + 7);
}

void VirtualXML_Nomina12SetDeducciones(Doc *d, W TotalOtrasDeducciones, W TotalImpuestosRetenidos)
{
    W v[] = {TotalOtrasDeducciones, TotalImpuestosRetenidos};
    attrs(one(nomina(d), "nomina12:Deducciones", 4), "TotalOtrasDeducciones TotalImpuestosRetenidos", v);
}

void VirtualXML_Nomina12AddDeduccion(Doc *d, W TipoDeduccion, W Clave, W Concepto, W Importe)
{
    W v[] = {TipoDeduccion, Clave, Concepto, Importe};
    el(one(nomina(d), "nomina12:Deducciones", 4), "nomina12:Deduccion", 0, "TipoDeduccion Clave Concepto Importe", v);
}

void VirtualXML_Nomina12AddOtroPago(Doc *d, W TipoOtroPago, W Clave, W Concepto, W Importe, W SaldoAFavor, W Anio,
    W RemanenteSalFav, W SubsidioCausado)
{
    W v[] = {TipoOtroPago, Clave, Concepto, Importe, SaldoAFavor, Anio, RemanenteSalFav, SubsidioCausado};
    Node *o = el(one(nomina(d), "nomina12:OtrosPagos", 5), "nomina12:OtroPago", 0,
        "TipoOtroPago Clave Concepto Importe", v);
    opt(o, "nomina12:SubsidioAlEmpleo", 1, "SubsidioCausado", v + 7);
    opt(o, "nomina12:CompensacionSaldosAFavor", 2, "SaldoAFavor Año RemanenteSalFav", v + 4);
}

/* ---- Pagos 2.0 ---- */

static Node *pagos(Doc *d) { return one(complemento(d), "pago20:Pagos", 0); }
static Node *pago(Doc *d) { return kid(pagos(d), "pago20:Pago"); }

void VirtualXML_SetPagos20(Doc *d, W TotalRetencionesIVA, W TotalRetencionesISR, W TotalRetencionesIEPS,
    W TotalTrasladosBaseIVA16, W TotalTrasladosImpuestoIVA16, W TotalTrasladosBaseIVA8, W TotalTrasladosImpuestoIVA8,
    W TotalTrasladosBaseIVA0, W TotalTrasladosImpuestoIVA0, W TotalTrasladosBaseIVAExento, W MontoTotalPagos)
{
    W v[] = {TotalRetencionesIVA, TotalRetencionesISR, TotalRetencionesIEPS, TotalTrasladosBaseIVA16,
        TotalTrasladosImpuestoIVA16, TotalTrasladosBaseIVA8, TotalTrasladosImpuestoIVA8, TotalTrasladosBaseIVA0,
        TotalTrasladosImpuestoIVA0, TotalTrasladosBaseIVAExento, MontoTotalPagos};
    set(pagos(d), "Version", "2.0");
    attrs(one(pagos(d), "pago20:Totales", 1), "TotalRetencionesIVA TotalRetencionesISR TotalRetencionesIEPS "
        "TotalTrasladosBaseIVA16 TotalTrasladosImpuestoIVA16 TotalTrasladosBaseIVA8 TotalTrasladosImpuestoIVA8 "
        "TotalTrasladosBaseIVA0 TotalTrasladosImpuestoIVA0 TotalTrasladosBaseIVAExento MontoTotalPagos", v);
}

void VirtualXML_Pagos20AddPago(Doc *d, W FechaPago, W FormaDePagoP, W MonedaP, W TipoCambioP, W Monto,
    W NumOperacion, W RfcEmisorCtaOrd, W NomBancoOrdExt, W CtaOrdenante, W RfcEmisorCtaBen, W CtaBeneficiario,
    W TipoCadPago, W CertPago, W CadPago, W SelloPago)
{
    W v[] = {FechaPago, FormaDePagoP, MonedaP, TipoCambioP, Monto, NumOperacion, RfcEmisorCtaOrd, NomBancoOrdExt,
        CtaOrdenante, RfcEmisorCtaBen, CtaBeneficiario, TipoCadPago, CertPago, CadPago, SelloPago};
    el(pagos(d), "pago20:Pago", 2, "FechaPago FormaDePagoP MonedaP TipoCambioP Monto NumOperacion RfcEmisorCtaOrd "
        "NomBancoOrdExt CtaOrdenante RfcEmisorCtaBen CtaBeneficiario TipoCadPago CertPago CadPago SelloPago", v);
}

void VirtualXML_Pagos20AddPagoDoctoRelacionado(Doc *d, W IdDocumento, W Serie, W Folio, W MonedaDR,
    W EquivalenciaDR, W NumParcialidad, W ImpSaldoAnt, W ImpPagado, W ImpSaldoInsoluto, W ObjetoImpDR)
{
    W v[] = {IdDocumento, Serie, Folio, MonedaDR, EquivalenciaDR, NumParcialidad, ImpSaldoAnt, ImpPagado,
        ImpSaldoInsoluto, ObjetoImpDR};
    el(pago(d), "pago20:DoctoRelacionado", 1, "IdDocumento Serie Folio MonedaDR EquivalenciaDR NumParcialidad "
        "ImpSaldoAnt ImpPagado ImpSaldoInsoluto ObjetoImpDR", v);
}

void VirtualXML_Pagos20AddPagoDoctoRelacionadoTrasladoDR(Doc *d, W BaseDR, W ImpuestoDR, W TipoFactorDR,
    W TasaOCuotaDR, W ImporteDR)
{
    W v[] = {BaseDR, ImpuestoDR, TipoFactorDR, TasaOCuotaDR, ImporteDR};
    Node *dr = kid(pago(d), "pago20:DoctoRelacionado");
    el(one(one(dr, "pago20:ImpuestosDR", 1), "pago20:TrasladosDR", 2), "pago20:TrasladoDR", 0,
        "BaseDR ImpuestoDR TipoFactorDR TasaOCuotaDR ImporteDR", v);
}

void VirtualXML_Pagos20AddPagoImpuestosPTrasladoP(Doc *d, W BaseP, W ImpuestoP, W TipoFactorP, W TasaOCuotaP,
    W ImporteP)
{
    W v[] = {BaseP, ImpuestoP, TipoFactorP, TasaOCuotaP, ImporteP};
    el(one(one(pago(d), "pago20:ImpuestosP", 2), "pago20:TrasladosP", 2), "pago20:TrasladoP", 0,
        "BaseP ImpuestoP TipoFactorP TasaOCuotaP ImporteP", v);
}

/* ---- Carta Porte 2.0 ---- */

#define DOMICILIO "Calle NumeroExterior NumeroInterior Colonia Localidad Referencia Municipio Estado Pais CodigoPostal"

static Node *cartaporte(Doc *d) { return one(complemento(d), "cartaporte20:CartaPorte", 0); }
static Node *mercancias(Doc *d) { return one(cartaporte(d), "cartaporte20:Mercancias", 2); }
static Node *figuras(Doc *d) { return one(cartaporte(d), "cartaporte20:FiguraTransporte", 3); }

void VirtualXML_SetCartaPorte20(Doc *d, W TranspInternac, W EntradaSalidaMerc, W PaisOrigenDestino,
    W ViaEntradaSalida, W TotalDistRec)
{
    W v[] = {TranspInternac, EntradaSalidaMerc, PaisOrigenDestino, ViaEntradaSalida, TotalDistRec};
    set(cartaporte(d), "Version", "2.0");
    attrs(cartaporte(d), "TranspInternac EntradaSalidaMerc PaisOrigenDestino ViaEntradaSalida TotalDistRec", v);
}

void VirtualXML_CartaPorte20AddUbicacion(Doc *d, W TipoUbicacion, W IDUbicacion, W RFCRemitenteDestinatario,
    W NombreRemitenteDestinatario, W NumRegIdTrib, W ResidenciaFiscal, W NumEstacion, W NombreEstacion,
    W NavegacionTrafico, W FechaHoraSalidaLlegada, W TipoEstacion, W DistanciaRecorrida, W Calle, W NumeroExterior,
    W NumeroInterior, W Colonia, W Localidad, W Referencia, W Municipio, W Estado, W Pais, W CodigoPostal)
{
    W v[] = {TipoUbicacion, IDUbicacion, RFCRemitenteDestinatario, NombreRemitenteDestinatario, NumRegIdTrib,
        ResidenciaFiscal, NumEstacion, NombreEstacion, NavegacionTrafico, FechaHoraSalidaLlegada, TipoEstacion,
        DistanciaRecorrida, Calle, NumeroExterior, NumeroInterior, Colonia, Localidad, Referencia, Municipio, Estado,
        Pais, CodigoPostal};
    Node *u = el(one(cartaporte(d), "cartaporte20:Ubicaciones", 1), "cartaporte20:Ubicacion", 0,
        "TipoUbicacion IDUbicacion RFCRemitenteDestinatario NombreRemitenteDestinatario NumRegIdTrib "
        "ResidenciaFiscal NumEstacion NombreEstacion NavegacionTrafico FechaHoraSalidaLlegada TipoEstacion "
        "DistanciaRecorrida", v);
    opt(u, "cartaporte20:Domicilio", 0, DOMICILIO, v + 12);
}

void VirtualXML_CartaPorte20SetMercancias(Doc *d, W PesoBrutoTotal, W UnidadPeso, W PesoNetoTotal,
    W NumTotalMercancias, W CargoPorTasacion)
{
    W v[] = {PesoBrutoTotal, UnidadPeso, PesoNetoTotal, NumTotalMercancias, CargoPorTasacion};
    attrs(mercancias(d), "PesoBrutoTotal UnidadPeso PesoNetoTotal NumTotalMercancias CargoPorTasacion", v);
}

void VirtualXML_CartaPorte20AddMercancia(Doc *d, W BienesTransp, W ClaveSTCC, W Descripcion, W Cantidad,
    W ClaveUnidad, W Unidad, W Dimensiones, W MaterialPeligroso, W CveMaterialPeligroso, W Embalaje,
    W DescripEmbalaje, W PesoEnKg, W ValorMercancia, W Moneda, W FraccionArancelaria, W UUIDComercioExt,
    W UnidadPesoMerc, W PesoBruto, W PesoNeto, W PesoTara, W NumPiezas)
{
    W v[] = {BienesTransp, ClaveSTCC, Descripcion, Cantidad, ClaveUnidad, Unidad, Dimensiones, MaterialPeligroso,
        CveMaterialPeligroso, Embalaje, DescripEmbalaje, PesoEnKg, ValorMercancia, Moneda, FraccionArancelaria,
        UUIDComercioExt, UnidadPesoMerc, PesoBruto, PesoNeto, PesoTara, NumPiezas};
    Node *m = el(mercancias(d), "cartaporte20:Mercancia", 0, "BienesTransp ClaveSTCC Descripcion Cantidad "
        "ClaveUnidad Unidad Dimensiones MaterialPeligroso CveMaterialPeligroso Embalaje DescripEmbalaje PesoEnKg "
        "ValorMercancia Moneda FraccionArancelaria UUIDComercioExt", v);
    opt(m, "cartaporte20:DetalleMercancia", 2, "UnidadPesoMerc PesoBruto PesoNeto PesoTara NumPiezas", v + 16);
}

void VirtualXML_CartaPorte20AddMercanciaCantidadTransporta(Doc *d, W Cantidad, W IDOrigen, W IDDestino,
    W CvesTransporte)
{
    W v[] = {Cantidad, IDOrigen, IDDestino, CvesTransporte};
    el(kid(mercancias(d), "cartaporte20:Mercancia"), "cartaporte20:CantidadTransporta", 1,
        "Cantidad IDOrigen IDDestino CvesTransporte", v);
}

void VirtualXML_CartaPorte20SetMercanciasAutotransporte(Doc *d, W PermSCT, W NumPermisoSCT, W ConfigVehicular,
    W PlacaVM, W AnioModeloVM, W AseguraRespCivil, W PolizaRespCivil, W AseguraMedAmbiente, W PolizaMedAmbiente,
    W AseguraCarga, W PolizaCarga, W PrimaSeguro, W SubTipoRem, W Placa, W SubTipoRem2, W Placa2)
{
    W v[] = {PermSCT, NumPermisoSCT, ConfigVehicular, PlacaVM, AnioModeloVM, AseguraRespCivil, PolizaRespCivil,
        AseguraMedAmbiente, PolizaMedAmbiente, AseguraCarga, PolizaCarga, PrimaSeguro, SubTipoRem, Placa,
        SubTipoRem2, Placa2};
    Node *a = one(mercancias(d), "cartaporte20:Autotransporte", 1);
    attrs(a, "PermSCT NumPermisoSCT", v);
    opt(a, "cartaporte20:IdentificacionVehicular", 1, "ConfigVehicular PlacaVM AnioModeloVM", v + 2);
    opt(a, "cartaporte20:Seguros", 2, "AseguraRespCivil PolizaRespCivil AseguraMedAmbiente PolizaMedAmbiente "
        "AseguraCarga PolizaCarga PrimaSeguro", v + 5);
    for (int i = 12; i <= 14; i += 2)
        if (*arg(v[i]) || *arg(v[i + 1]))
            el(one(a, "cartaporte20:Remolques", 3), "cartaporte20:Remolque", 0, "SubTipoRem Placa", v + i);
}

void VirtualXML_CartaPorte20AddFiguraTransporteTiposFigura(Doc *d, W TipoFigura, W RFCFigura, W NumLicencia,
    W NombreFigura, W NumRegIdTribFigura, W ResidenciaFiscalFigura, W ParteTransporte, W Calle, W NumeroExterior,
    W NumeroInterior, W Colonia, W Localidad, W Referencia, W Municipio, W Estado, W Pais, W CodigoPostal)
{
    W v[] = {TipoFigura, RFCFigura, NumLicencia, NombreFigura, NumRegIdTribFigura, ResidenciaFiscalFigura,
        ParteTransporte, Calle, NumeroExterior, NumeroInterior, Colonia, Localidad, Referencia, Municipio, Estado,
        Pais, CodigoPostal};
    Node *t = el(figuras(d), "cartaporte20:TiposFigura", 0,
        "TipoFigura RFCFigura NumLicencia NombreFigura NumRegIdTribFigura ResidenciaFiscalFigura", v);
    opt(t, "cartaporte20:PartesTransporte", 1, "ParteTransporte", v + 6);
    opt(t, "cartaporte20:Domicilio", 2, DOMICILIO, v + 7);
}

void VirtualXML_CartaPorte20AddFiguraTransporteTiposFiguraPartesTransporte(Doc *d, W ParteTransporte)
{
    opt(kid(figuras(d), "cartaporte20:TiposFigura"), "cartaporte20:PartesTransporte", 1, "ParteTransporte",
        &ParteTransporte);
}

static int fail(Doc *d, const char *name, const char *msg)
{
    slot(d, 1, name);
    slot(d, 2, msg);
    logline(d->log, "%s: %s", name, msg);
    return 1;
}

/* Fills in Fecha, NoCertificado and Certificado, seals the document with the CSD, has the
   stand-in PAC stamp it, writes the XML and records the document in cfdi.txt. */
int VirtualXML_ProcesaDocumento(Doc *d, W cerFile, W keyFile, W keyPassword, W outXmlFile)
{
    const char *out = arg(outXmlFile);
    char msg[600], t[20], noCert[64], noCertSat[64], rfcPac[256], pacName[256], from[20], to[20], uuid[37];
    unsigned char r[16], *der = NULL;
    X509 *x, *px = NULL;
    EVP_PKEY *k, *pk = NULL;
    char *cad = NULL, *tcad = NULL, *sello = NULL, *selloSat = NULL, *cert = NULL;
    size_t len;
    int code = 0;
    for (int i = 1; i <= 21; i++)
        slot(d, i, "");
    const char *err = load_csd(arg(cerFile), arg(keyFile), arg(keyPassword), &x, &k, msg);
    if (err) {
        code = fail(d, err, msg);
        goto done;
    }
    FILE *f = fopen("pac.cer", "rb");
    px = f ? d2i_X509_fp(f, NULL) : NULL;
    if (f)
        fclose(f);
    f = fopen("pac.pem", "r");
    pk = f ? PEM_read_PrivateKey(f, NULL, NULL, NULL) : NULL;
    if (f)
        fclose(f);
    if (!px || !pk) {
        code = fail(d, "ErrorPAC", "El PAC no pudo leer su certificado pac.cer o su llave pac.pem");
        goto done;
    }

    if (!*get(d->root, "Fecha") || !strcmp(get(d->root, "Fecha"), "%cb_date"))
        set(d->root, "Fecha", now(t));
    serial(x, noCert);
    set(d->root, "NoCertificado", noCert);
    int n = i2d_X509(x, &der);
    cert = b64(der, n);
    set(d->root, "Certificado", cert);
    f = open_memstream(&cad, &len);
    fputc('|', f);
    cadena(f, d->root);
    fputs("||", f);
    fclose(f);
    if (!(sello = sign(k, cad))) {
        code = fail(d, "ErrorSello", "No se pudo sellar el comprobante con la llave privada");
        goto done;
    }
    set(d->root, "Sello", sello);
    logline(d->log, "Comprobante sellado con el certificado %s", noCert);

    RAND_bytes(r, sizeof r);
    r[6] = (r[6] & 0x0F) | 0x40;
    r[8] = (r[8] & 0x3F) | 0x80;
    snprintf(uuid, sizeof uuid, "%02X%02X%02X%02X-%02X%02X-%02X%02X-%02X%02X-%02X%02X%02X%02X%02X%02X", r[0], r[1],
        r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9], r[10], r[11], r[12], r[13], r[14], r[15]);
    serial(px, noCertSat);
    subject(px, NID_x500UniqueIdentifier, rfcPac);
    subject(px, NID_commonName, pacName);
    now(t);
    f = open_memstream(&tcad, &len);
    fprintf(f, "||1.1|%s|%s|%s|%s|%s||", uuid, t, rfcPac, sello, noCertSat);
    fclose(f);
    if (!(selloSat = sign(pk, tcad))) {
        code = fail(d, "ErrorPAC", "El PAC no pudo firmar el timbre");
        goto done;
    }
    Node *tfd = add(complemento(d), "tfd:TimbreFiscalDigital", 9);
    set(tfd, "Version", "1.1");
    set(tfd, "UUID", uuid);
    set(tfd, "FechaTimbrado", t);
    set(tfd, "RfcProvCertif", rfcPac);
    set(tfd, "SelloCFD", sello);
    set(tfd, "NoCertificadoSAT", noCertSat);
    set(tfd, "SelloSAT", selloSat);

    if (!(f = fopen(out, "w"))) {
        snprintf(msg, sizeof msg, "No se pudo escribir el archivo '%s'", out);
        code = fail(d, "ErrorArchivo", msg);
        goto done;
    }
    fputs("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n", f);
    write_node(f, d->root, 0);
    fclose(f);
    Node *em = kid(d->root, "cfdi:Emisor"), *re = kid(d->root, "cfdi:Receptor");
    if ((f = fopen("cfdi.txt", "a"))) {
        fprintf(f, "%s|%s|%s|%s|Vigente\n", uuid, get(em, "Rfc"), get(re, "Rfc"), get(d->root, "Total"));
        fclose(f);
    }
    logline(d->log, "Timbrado por %s con UUID %s; escrito en %s", rfcPac, uuid, out);

    validity(X509_get0_notBefore(x), from);
    validity(X509_get0_notAfter(x), to);
    const char *vals[22] = {NULL, "OK", "", noCert, sello, cad, noCertSat, selloSat, tcad, uuid, t, from, to,
        d->pacUser, "", "VirtualXML stand-in 1.0", get(d->root, "Fecha"), "", pacName, "1", rfcPac, ""};
    for (int i = 1; i <= 21; i++)
        slot(d, i, vals[i]);
done:
    X509_free(x), X509_free(px), EVP_PKEY_free(k), EVP_PKEY_free(pk);
    OPENSSL_free(der);
    free(cad), free(tcad), free(sello), free(selloSat), free(cert);
    return code;
}

const unsigned short *VirtualXML_GetValue(Doc *d, int i)
{
    if (i < 1 || i > 21)
        return NULL;
    free(d->wslot[i]);
    return d->wslot[i] = u16(d->slot[i]);
}

void VirtualXML_Free(Doc *d)
{
    drop(d->root);
    for (int i = 0; i < 22; i++)
        free(d->slot[i]), free(d->wslot[i]);
    free(d->log), free(d->pacUser), free(d);
}

/* ---- services: the stand-in's records stand in for the PAC's and the SAT's ---- */

typedef struct {
    char *f[5];
} Rec;

/* The lines of a record file that have the given number of '|'-separated fields; NULL when it
   can't be read. */
static Rec *records(const char *path, int fields, int *n)
{
    FILE *f = fopen(path, "r");
    if (!f)
        return NULL;
    Rec *r = malloc(sizeof *r);
    char buf[1024];
    *n = 0;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        Rec x = {{strdup(buf)}};
        int k = 1;
        for (char *p = x.f[0]; k < 5 && (p = strchr(p, '|')); k++)
            *p++ = 0, x.f[k] = p;
        if (k != fields) {
            free(x.f[0]);
            continue;
        }
        r = realloc(r, (*n + 1) * sizeof *r);
        r[(*n)++] = x;
    }
    fclose(f);
    return r;
}

static void forget(Rec *r, int n)
{
    for (int i = 0; r && i < n; i++)
        free(r[i].f[0]);
    free(r);
}

/* Starts a service call's log afresh */
static const char *fresh(W log)
{
    const char *path = arg(log);
    FILE *f = fopen(path, "w");
    if (f)
        fclose(f);
    return path;
}

/* Writes the call's INI and returns its code */
static int result(W ini, int code, const char *body)
{
    FILE *f = fopen(arg(ini), "w");
    if (f) {
        fprintf(f, "[Resultado]\nEXITCODE=%d\n%s", code, body);
        fclose(f);
    }
    return code;
}

/* Loads the CSD that a service call is given; logs what failed */
static int csd_loads(W cer, W key, W keyPassword, const char *log)
{
    X509 *x;
    EVP_PKEY *k;
    char msg[600];
    const char *err = load_csd(arg(cer), arg(key), arg(keyPassword), &x, &k, msg);
    if (err)
        logline(log, "%s: %s", err, msg);
    X509_free(x), EVP_PKEY_free(k);
    return !err;
}

int VirtualXML_CancelaCFDI2022SSL(W user, W rfcEmisor, W motivo, W uuid, W folioSustitucion, W cer, W key,
    W keyPassword, W serverMode, W outIni, W outLog)
{
    const char *log = fresh(outLog), *id = arg(uuid), *emisor = arg(rfcEmisor);
    char body[512] = "";
    int n = 0, i = 0, code;
    Rec *r = NULL;
    logline(log, "Cancelacion del UUID %s del emisor %s, motivo %s", id, emisor, arg(motivo));
    if (!csd_loads(cer, key, keyPassword, log))
        code = -1;
    else if (!(r = records("cfdi.txt", 5, &n))) {
        logline(log, "No se pueden leer los registros cfdi.txt");
        code = -3;
    } else {
        while (i < n && strcasecmp(r[i].f[0], id))
            i++;
        code = i == n ? 205 : strcmp(r[i].f[1], emisor) ? 203 : !strcmp(r[i].f[4], "Cancelado") ? 202 : 201;
        if (code == 201) {
            r[i].f[4] = "Cancelado";
            FILE *f = fopen("cfdi.txt", "w");
            for (int j = 0; f && j < n; j++)
                fprintf(f, "%s|%s|%s|%s|%s\n", r[j].f[0], r[j].f[1], r[j].f[2], r[j].f[3], r[j].f[4]);
            if (f)
                fclose(f);
        }
        if (i < n)
            snprintf(body, sizeof body, "UUID=%s\nRfcEmisor=%s\nEstado=%s\n", r[i].f[0], r[i].f[1], r[i].f[4]);
        logline(log, code == 205 ? "El UUID no existe" : code == 203 ? "El UUID no pertenece al emisor"
            : code == 202 ? "El UUID ya estaba cancelado" : "UUID cancelado");
    }
    forget(r, n);
    return result(outIni, code, body);
}

int VirtualXML_GetStatusCFDI(W user, W rfcEmisor, W rfcReceptor, W total, W uuid, W outIni, W outLog, W reserved)
{
    static const char *estados[] = {"Cancelado", "EnProceso", "NoCancelable", "Vigente"};
    const char *log = fresh(outLog), *id = arg(uuid), *emisor = arg(rfcEmisor), *receptor = arg(rfcReceptor);
    double amount = atof(arg(total));
    char body[512] = "";
    int n = 0, i = 0, code = -3;
    Rec *r = records("cfdi.txt", 5, &n);
    logline(log, "Estado del UUID %s, emisor %s, receptor %s, total %.2f", id, emisor, receptor, amount);
    if (!r) {
        logline(log, "No se pueden leer los registros cfdi.txt");
        return result(outIni, code, body);
    }
    while (i < n && (strcasecmp(r[i].f[0], id) || strcmp(r[i].f[1], emisor) || strcmp(r[i].f[2], receptor)
        || atof(r[i].f[3]) < amount - 0.005 || atof(r[i].f[3]) > amount + 0.005))
        i++;
    if (i == n) {
        code = -2;
        logline(log, "No hay CFDI con esos datos");
    } else {
        for (int e = 0; e < 4; e++)
            if (!strcmp(r[i].f[4], estados[e]))
                code = e - 1;
        snprintf(body, sizeof body, "UUID=%s\nEstado=%s\n", r[i].f[0], r[i].f[4]);
        logline(log, "Estado: %s", r[i].f[4]);
    }
    forget(r, n);
    return result(outIni, code, body);
}

/* Looks the RFC up in padron.txt: 0 found (into the INI body), -2 not registered, -3 unreadable */
static int padron(const char *rfc, const char *log, char *body, Rec *found)
{
    int n, i = 0;
    Rec *r = records("padron.txt", 4, &n);
    if (!r) {
        logline(log, "No se puede leer el padron padron.txt");
        return -3;
    }
    while (i < n && strcasecmp(r[i].f[0], rfc))
        i++;
    if (i < n) {
        snprintf(body, 1024, "RFC=%s\nNombre=%s\nRegimenFiscal=%s\nCodigoPostal=%s\n", r[i].f[0], r[i].f[1],
            r[i].f[2], r[i].f[3]);
        for (int k = 0; k < 4; k++)
            found->f[k] = strdup(r[i].f[k]);
    } else
        logline(log, "El RFC %s no esta registrado en el padron de contribuyentes", rfc);
    forget(r, n);
    return i < n ? 0 : -2;
}

int VirtualXML_MicroValidaDatosFiscales(W token, W server, W rfcEmisor, W rfc, W nombre, W regimenFiscal,
    W codigoPostal, W cer, W key, W keyPassword, W outIni, W outLog, W reserved)
{
    static const char *names[] = {"RFC", "Nombre", "RegimenFiscal", "CodigoPostal"};
    const char *log = fresh(outLog), *given[] = {arg(rfc), arg(nombre), arg(regimenFiscal), arg(codigoPostal)};
    char body[1024] = "";
    Rec found = {{NULL}};
    logline(log, "Validacion de %s, %s, regimen %s, CP %s", given[0], given[1], given[2], given[3]);
    int code = !csd_loads(cer, key, keyPassword, log) ? -1 : padron(given[0], log, body, &found);
    for (int k = 1; code >= 0 && k < 4; k++)
        if (strcmp(given[k], found.f[k]))
            code = 1, logline(log, "%s: se dio '%s', el registrado es '%s'", names[k], given[k], found.f[k]);
    if (code == 0)
        logline(log, "Los datos fiscales coinciden con el padron");
    for (int k = 0; k < 4; k++)
        free(found.f[k]);
    return result(outIni, code, body);
}

int VirtualXML_MicroConsultaDatosFiscales(W token, W server, W rfcEmisor, W rfc, W cer, W key, W keyPassword,
    W outIni, W outLog, W reserved)
{
    const char *log = fresh(outLog), *id = arg(rfc);
    char body[1024] = "";
    Rec found = {{NULL}};
    logline(log, "Consulta de los datos fiscales de %s", id);
    int code = !csd_loads(cer, key, keyPassword, log) ? -1 : padron(id, log, body, &found);
    if (code == 0)
        logline(log, "RFC registrado: %s", found.f[1]);
    for (int k = 0; k < 4; k++)
        free(found.f[k]);
    return result(outIni, code, body);
}
