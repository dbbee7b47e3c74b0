#!/bin/sh
# Makes self-made test certificates in the folder given (only those that are missing). They are
# not issued by the SAT: the taxpayer's CSD for EKU9003173C9 (DER certificate whose serial holds
# its 20-digit NoCertificado, PKCS#8 DER key encrypted with the password 12345678a) and the
# certificate and key of the stand-in PAC that stamps in stubs/virtualxml.c.
set -e
cd "$1"
hex() { printf %s "$1" | od -An -tx1 | tr -d ' \n'; }
# cert NAME RFC SUBJECT_NAME: a 4-year self-signed RSA certificate NAME.cer and its key NAME.pem
cert() {
    openssl req -x509 -newkey rsa:2048 -nodes -keyout "$1.pem" -out "$1.crt" -days 1460 \
        -subj "/CN=$3/O=$3/x500UniqueIdentifier=$2" -set_serial "0x$(hex "3000$(shuf -i 1000000000000000-9999999999999999 -n 1)")" 2>/dev/null
    openssl x509 -in "$1.crt" -outform DER -out "$1.cer"
    rm "$1.crt"
}
if [ ! -f CSD_EKU9003173C9.cer ] || [ ! -f CSD_EKU9003173C9.key ]; then
    cert CSD_EKU9003173C9 EKU9003173C9 "ESCUELA KEMPER URGATE"
    openssl pkcs8 -topk8 -in CSD_EKU9003173C9.pem -outform DER -v2 des3 -passout pass:12345678a -out CSD_EKU9003173C9.key
    rm CSD_EKU9003173C9.pem
fi
if [ ! -f pac.cer ] || [ ! -f pac.pem ]; then
    cert pac PDP010101AA1 "PAC DE PRUEBA"
fi
