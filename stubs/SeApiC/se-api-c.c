/*
 * Stand-in für die native TSE-Bibliothek "se-api-c" (BSI TR-03151 SE-API, Herstellerbibliothek, nicht erhältlich),
 * geschrieben aus dem Aufrufer PosDeviceListener Tse/TseNativeApi.cs (DllImport "se-api-c.dll", unter Mono per dllmap auf
 * libse-api-c.so). Eine schlichte TSE: der Gerätepfad ist ein Ordner; darin hält "tse.state" den Zustand
 * (Schlüssel, PINs/PUKs, Fehlversuche, Zähler, ERS-Zuordnungen, offene Vorgänge) und "tse.log" die signierten
 * Protokollsätze, die der Export als TAR liefert. Signatur: HMAC-SHA256 über die Daten des Protokollsatzes.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>

#define SE_OK 0
#define ERROR_NOT_OPEN -5001
#define ERROR_NO_DEVICE -5002
#define ERROR_NOT_AUTHORIZED -5003
#define ERROR_PINS_NOT_SET -5004
#define ERROR_ALREADY_DONE -5005
#define ERROR_NOT_INITIALIZED -5006
#define ERROR_NOT_ACTIVE -5007
#define ERROR_TIME_NOT_SET -5008
#define ERROR_CLIENT_NOT_MAPPED -5009
#define ERROR_TRANSACTION_NOT_OPEN -5010
#define ERROR_LIMIT -5011
#define ERROR_SERIAL_MISMATCH -5012
#define ERROR_IO -5013

#define MAX_CLIENTS 16
#define MAX_OPEN 16
#define TOTAL_LOG_MEMORY 1000000000ULL

enum { AUTH_OK, AUTH_FAILED, AUTH_PIN_BLOCKED, AUTH_UNKNOWN_USER, AUTH_ERROR };
enum { UNBLOCK_OK, UNBLOCK_FAILED, UNBLOCK_PIN_BLOCKED, UNBLOCK_UNKNOWN_USER, UNBLOCK_ERROR };
enum { USER_ADMIN, USER_TIMEADMIN };

#pragma pack(push, 1)
typedef struct {
    int64_t logTime;
    uint8_t *serialNumber;
    uint32_t serialNumberLength;
    uint32_t signatureCounter;
    uint8_t *signatureValue;
    uint32_t signatureValueLength;
    uint32_t transactionNumber;
} se_start_transaction_result_t;

typedef struct {
    int64_t logTime;
    uint8_t *serialNumber;
    uint32_t serialNumberLength;
    uint32_t signatureCounter;
    uint8_t *signatureValue;
    uint32_t signatureValueLength;
} se_transaction_result_t;
#pragma pack(pop)

typedef struct {
    uint8_t pin[32]; uint32_t pinLength;
    uint8_t puk[32]; uint32_t pukLength;
    int16_t retries;
} user_t;

typedef struct {
    char magic[8];
    uint8_t key[32];
    int32_t pinsSet, initialized, active;
    user_t users[2];
    uint32_t transactionCounter, signatureCounter;
    int64_t createdAt;
    uint32_t clientCount;
    char clients[MAX_CLIENTS][32];
    uint32_t openCount;
    uint32_t open[MAX_OPEN];
} state_t;

static state_t st;
static char dir[1024];
static int isOpen, loggedIn[2], timeSet;
static int64_t timeOffset;

/* ---------- SHA-256 / HMAC ---------- */
static const uint32_t K[64] = {
    0x428a2f98,0x71374491,0xb5c0fbcf,0xe9b5dba5,0x3956c25b,0x59f111f1,0x923f82a4,0xab1c5ed5,0xd807aa98,0x12835b01,
    0x243185be,0x550c7dc3,0x72be5d74,0x80deb1fe,0x9bdc06a7,0xc19bf174,0xe49b69c1,0xefbe4786,0x0fc19dc6,0x240ca1cc,
    0x2de92c6f,0x4a7484aa,0x5cb0a9dc,0x76f988da,0x983e5152,0xa831c66d,0xb00327c8,0xbf597fc7,0xc6e00bf3,0xd5a79147,
    0x06ca6351,0x14292967,0x27b70a85,0x2e1b2138,0x4d2c6dfc,0x53380d13,0x650a7354,0x766a0abb,0x81c2c92e,0x92722c85,
    0xa2bfe8a1,0xa81a664b,0xc24b8b70,0xc76c51a3,0xd192e819,0xd6990624,0xf40e3585,0x106aa070,0x19a4c116,0x1e376c08,
    0x2748774c,0x34b0bcb5,0x391c0cb3,0x4ed8aa4a,0x5b9cca4f,0x682e6ff3,0x748f82ee,0x78a5636f,0x84c87814,0x8cc70208,
    0x90befffa,0xa4506ceb,0xbef9a3f7,0xc67178f2};
#define ROR(x, n) (((x) >> (n)) | ((x) << (32 - (n))))

static void sha256_block(uint32_t h[8], const uint8_t *p) {
    uint32_t w[64], a, b, c, d, e, f, g, hh, t1, t2;
    int i;
    for (i = 0; i < 16; i++) w[i] = (uint32_t)p[4*i] << 24 | (uint32_t)p[4*i+1] << 16 | (uint32_t)p[4*i+2] << 8 | p[4*i+3];
    for (; i < 64; i++)
        w[i] = w[i-16] + (ROR(w[i-15], 7) ^ ROR(w[i-15], 18) ^ (w[i-15] >> 3)) + w[i-7] + (ROR(w[i-2], 17) ^ ROR(w[i-2], 19) ^ (w[i-2] >> 10));
    a = h[0]; b = h[1]; c = h[2]; d = h[3]; e = h[4]; f = h[5]; g = h[6]; hh = h[7];
    for (i = 0; i < 64; i++) {
        t1 = hh + (ROR(e, 6) ^ ROR(e, 11) ^ ROR(e, 25)) + ((e & f) ^ (~e & g)) + K[i] + w[i];
        t2 = (ROR(a, 2) ^ ROR(a, 13) ^ ROR(a, 22)) + ((a & b) ^ (a & c) ^ (b & c));
        hh = g; g = f; f = e; e = d + t1; d = c; c = b; b = a; a = t1 + t2;
    }
    h[0] += a; h[1] += b; h[2] += c; h[3] += d; h[4] += e; h[5] += f; h[6] += g; h[7] += hh;
}

/* Hash über zwei Teile (für HMAC: Schlüsselblock + Nachricht) */
static void sha256(const uint8_t *a, size_t alen, const uint8_t *b, size_t blen, uint8_t out[32]) {
    uint32_t h[8] = {0x6a09e667,0xbb67ae85,0x3c6ef372,0xa54ff53a,0x510e527f,0x9b05688c,0x1f83d9ab,0x5be0cd19};
    uint8_t block[64];
    size_t total = alen + blen, n = 0, i;
    uint64_t bits = (uint64_t)total * 8;
    for (i = 0; i < total; i++) {
        block[n++] = i < alen ? a[i] : b[i - alen];
        if (n == 64) { sha256_block(h, block); n = 0; }
    }
    block[n++] = 0x80;
    if (n > 56) { memset(block + n, 0, 64 - n); sha256_block(h, block); n = 0; }
    memset(block + n, 0, 56 - n);
    for (i = 0; i < 8; i++) block[56 + i] = (uint8_t)(bits >> (56 - 8 * i));
    sha256_block(h, block);
    for (i = 0; i < 8; i++) { out[4*i] = h[i] >> 24; out[4*i+1] = h[i] >> 16; out[4*i+2] = h[i] >> 8; out[4*i+3] = h[i]; }
}

static void hmac_sha256(const uint8_t key[32], const uint8_t *msg, size_t len, uint8_t out[32]) {
    uint8_t k[64], inner[32];
    int i;
    memset(k, 0, 64); memcpy(k, key, 32);
    for (i = 0; i < 64; i++) k[i] ^= 0x36;
    sha256(k, 64, msg, len, inner);
    for (i = 0; i < 64; i++) k[i] ^= 0x36 ^ 0x5c;
    sha256(k, 64, inner, 32, out);
}

/* ---------- Gerät ---------- */
static void path_of(char *out, const char *name) { snprintf(out, 1100, "%s/%s", dir, name); }

static int save(void) {
    char p[1100]; FILE *f;
    path_of(p, "tse.state");
    if (!(f = fopen(p, "wb"))) return ERROR_IO;
    fwrite(&st, sizeof st, 1, f);
    fclose(f);
    return SE_OK;
}

static void public_key(uint8_t out[65]) {
    uint8_t one = 1, two = 2;
    out[0] = 4;
    sha256(st.key, 32, &one, 1, out + 1);
    sha256(st.key, 32, &two, 1, out + 33);
}

static void serial_number(uint8_t out[32]) {
    uint8_t pk[65];
    public_key(pk);
    sha256(pk, 65, NULL, 0, out);
}

static uint8_t *copy_out(const void *data, size_t len) {
    uint8_t *p = malloc(len ? len : 1);
    memcpy(p, data, len);
    return p;
}

static int user_of(const char *name, uint32_t len) {
    if (len == 5 && !memcmp(name, "Admin", 5)) return USER_ADMIN;
    if (len == 9 && !memcmp(name, "TimeAdmin", 9)) return USER_TIMEADMIN;
    return -1;
}

static int client_index(const char *id, uint32_t len) {
    uint32_t i;
    for (i = 0; i < st.clientCount; i++)
        if (strlen(st.clients[i]) == len && !memcmp(st.clients[i], id, len)) return (int)i;
    return -1;
}

int se_openDirect(const char *devicePath, uint32_t timeout) {
    struct stat s; char p[1100]; FILE *f;
    (void)timeout;
    if (!devicePath || stat(devicePath, &s) != 0 || !S_ISDIR(s.st_mode)) return ERROR_NO_DEVICE;
    snprintf(dir, sizeof dir, "%s", devicePath);
    path_of(p, "tse.state");
    memset(&st, 0, sizeof st);
    if ((f = fopen(p, "rb"))) {
        size_t n = fread(&st, sizeof st, 1, f);
        fclose(f);
        if (n != 1) return ERROR_IO;
    } else {
        /* neue TSE ab Werk: Transportzustand, eigener Schlüssel */
        memcpy(st.magic, "SEAPIC1", 8);
        if (!(f = fopen("/dev/urandom", "rb"))) return ERROR_IO;
        if (fread(st.key, 32, 1, f) != 1) { fclose(f); return ERROR_IO; }
        fclose(f);
        st.users[0].retries = st.users[1].retries = 3;
        st.createdAt = (int64_t)time(NULL);
        if (save() != SE_OK) return ERROR_IO;
    }
    isOpen = 1; loggedIn[0] = loggedIn[1] = 0; timeSet = 0;
    return SE_OK;
}

int se_close(void) {
    if (!isOpen) return ERROR_NOT_OPEN;
    isOpen = 0; loggedIn[0] = loggedIn[1] = 0;
    return SE_OK;
}

#define REQUIRE_OPEN() do { if (!isOpen) return ERROR_NOT_OPEN; } while (0)

int se_getPinStatus(uint8_t *isTransportState) {
    REQUIRE_OPEN();
    *isTransportState = st.pinsSet ? 0 : 1;
    return SE_OK;
}

int se_initializePinValues(const uint8_t *adminPin, uint32_t adminPinLength, const uint8_t *adminPuk, uint32_t adminPukLength,
                           const uint8_t *timeAdminPin, uint32_t timeAdminPinLength, const uint8_t *timeAdminPuk, uint32_t timeAdminPukLength) {
    REQUIRE_OPEN();
    if (st.pinsSet) return ERROR_ALREADY_DONE;
    if (adminPinLength > 32 || adminPukLength > 32 || timeAdminPinLength > 32 || timeAdminPukLength > 32) return ERROR_LIMIT;
    memcpy(st.users[0].pin, adminPin, st.users[0].pinLength = adminPinLength);
    memcpy(st.users[0].puk, adminPuk, st.users[0].pukLength = adminPukLength);
    memcpy(st.users[1].pin, timeAdminPin, st.users[1].pinLength = timeAdminPinLength);
    memcpy(st.users[1].puk, timeAdminPuk, st.users[1].pukLength = timeAdminPukLength);
    st.pinsSet = 1;
    return save();
}

int se_authenticateUser(const char *userId, uint32_t userIdLength, const uint8_t *pin, uint32_t pinLength,
                        int32_t *authenticationResult, int16_t *remainingRetries) {
    int u;
    REQUIRE_OPEN();
    if (!st.pinsSet) return ERROR_PINS_NOT_SET;
    if ((u = user_of(userId, userIdLength)) < 0) { *authenticationResult = AUTH_UNKNOWN_USER; return SE_OK; }
    if (st.users[u].retries <= 0) { *authenticationResult = AUTH_PIN_BLOCKED; *remainingRetries = 0; return SE_OK; }
    if (pinLength == st.users[u].pinLength && !memcmp(pin, st.users[u].pin, pinLength)) {
        st.users[u].retries = 3;
        loggedIn[u] = 1;
        *authenticationResult = AUTH_OK;
    } else {
        st.users[u].retries--;
        *authenticationResult = st.users[u].retries > 0 ? AUTH_FAILED : AUTH_PIN_BLOCKED;
    }
    *remainingRetries = st.users[u].retries;
    return save();
}

int se_unblockUser(const char *userId, uint32_t userIdLength, const uint8_t *puk, uint32_t pukLength,
                   const uint8_t *newPin, uint32_t newPinLength, int32_t *unblockResult) {
    int u;
    REQUIRE_OPEN();
    if (!st.pinsSet) return ERROR_PINS_NOT_SET;
    if ((u = user_of(userId, userIdLength)) < 0) { *unblockResult = UNBLOCK_UNKNOWN_USER; return SE_OK; }
    if (newPinLength > 32) return ERROR_LIMIT;
    if (pukLength != st.users[u].pukLength || memcmp(puk, st.users[u].puk, pukLength)) { *unblockResult = UNBLOCK_FAILED; return SE_OK; }
    memcpy(st.users[u].pin, newPin, st.users[u].pinLength = newPinLength);
    st.users[u].retries = 3;
    *unblockResult = UNBLOCK_OK;
    return save();
}

int se_logOut(const char *userId, uint32_t userIdLength) {
    int u;
    REQUIRE_OPEN();
    if ((u = user_of(userId, userIdLength)) < 0 || !loggedIn[u]) return ERROR_NOT_AUTHORIZED;
    loggedIn[u] = 0;
    return SE_OK;
}

int se_initialize(void) {
    REQUIRE_OPEN();
    if (!loggedIn[USER_ADMIN]) return ERROR_NOT_AUTHORIZED;
    if (st.initialized) return ERROR_ALREADY_DONE;
    st.initialized = 1; st.active = 1;
    return save();
}

static int set_active(int active) {
    REQUIRE_OPEN();
    if (!loggedIn[USER_ADMIN]) return ERROR_NOT_AUTHORIZED;
    if (!st.initialized) return ERROR_NOT_INITIALIZED;
    st.active = active;
    return save();
}

int se_activateTSE(void) { return set_active(1); }
int se_deactivateTSE(void) { return set_active(0); }

int se_updateTime(int64_t unixTime) {
    REQUIRE_OPEN();
    if (!loggedIn[USER_TIMEADMIN]) return ERROR_NOT_AUTHORIZED;
    if (!st.initialized) return ERROR_NOT_INITIALIZED;
    timeOffset = unixTime - (int64_t)time(NULL);
    timeSet = 1;
    return SE_OK;
}

int se_mapERStoKey(const char *clientId, uint32_t clientIdLength, const uint8_t *serialNumberKey, uint32_t serialNumberKeyLength) {
    uint8_t serial[32];
    REQUIRE_OPEN();
    if (!loggedIn[USER_ADMIN]) return ERROR_NOT_AUTHORIZED;
    if (!st.initialized) return ERROR_NOT_INITIALIZED;
    serial_number(serial);
    if (serialNumberKeyLength != 32 || memcmp(serial, serialNumberKey, 32)) return ERROR_SERIAL_MISMATCH;
    if (clientIdLength == 0 || clientIdLength > 30) return ERROR_LIMIT;
    if (client_index(clientId, clientIdLength) >= 0) return SE_OK;
    if (st.clientCount >= MAX_CLIENTS) return ERROR_LIMIT;
    memcpy(st.clients[st.clientCount], clientId, clientIdLength);
    st.clients[st.clientCount++][clientIdLength] = 0;
    return save();
}

/* ---------- Vorgänge ---------- */
static void hex(char *out, const uint8_t *data, size_t len) {
    size_t i;
    for (i = 0; i < len; i++) sprintf(out + 2 * i, "%02x", data[i]);
    out[2 * len] = 0;
}

/* signiert einen Protokollsatz, hängt ihn an tse.log an und füllt das Ergebnis */
static int sign(const char *operation, uint32_t transactionNumber, const char *clientId, uint32_t clientIdLength,
                const char *processData, uint32_t processDataLength, const char *processType, uint32_t processTypeLength,
                se_transaction_result_t *result) {
    uint8_t serial[32], signature[32];
    char p[1100], head[256], *line;
    size_t headLength;
    FILE *f;
    int64_t logTime = (int64_t)time(NULL) + timeOffset;
    uint32_t counter = ++st.signatureCounter;

    headLength = (size_t)snprintf(head, sizeof head, "%u|%u|%lld|%.*s|%s|%.*s|", transactionNumber, counter, (long long)logTime,
                                  (int)clientIdLength, clientId, operation, (int)processTypeLength, processType ? processType : "");
    line = malloc(headLength + processDataLength + 1);
    memcpy(line, head, headLength);
    if (processDataLength) memcpy(line + headLength, processData, processDataLength);
    hmac_sha256(st.key, (uint8_t *)line, headLength + processDataLength, signature);

    path_of(p, "tse.log");
    if ((f = fopen(p, "ab"))) {
        char *dataHex = malloc(2 * processDataLength + 1), sigHex[65];
        hex(dataHex, (const uint8_t *)processData, processDataLength);
        hex(sigHex, signature, 32);
        fprintf(f, "%s%s|%s\n", head, dataHex, sigHex);
        fclose(f);
        free(dataHex);
    }
    free(line);
    if (!f) return ERROR_IO;

    serial_number(serial);
    result->logTime = logTime;
    result->serialNumber = copy_out(serial, 32);
    result->serialNumberLength = 32;
    result->signatureCounter = counter;
    result->signatureValue = copy_out(signature, 32);
    result->signatureValueLength = 32;
    return save();
}

static int check_transaction(const char *clientId, uint32_t clientIdLength) {
    REQUIRE_OPEN();
    if (!st.initialized) return ERROR_NOT_INITIALIZED;
    if (!st.active) return ERROR_NOT_ACTIVE;
    if (!timeSet) return ERROR_TIME_NOT_SET;
    if (client_index(clientId, clientIdLength) < 0) return ERROR_CLIENT_NOT_MAPPED;
    return SE_OK;
}

static int open_index(uint32_t transactionNumber) {
    uint32_t i;
    for (i = 0; i < st.openCount; i++) if (st.open[i] == transactionNumber) return (int)i;
    return -1;
}

int se_startTransaction(const char *clientId, uint32_t clientIdLength, const char *processData, uint32_t processDataLength,
                        const char *processType, uint32_t processTypeLength, const char *additionalData, uint32_t additionalDataLength,
                        se_start_transaction_result_t *result) {
    se_transaction_result_t r;
    int code = check_transaction(clientId, clientIdLength);
    (void)additionalData; (void)additionalDataLength;
    if (code != SE_OK) return code;
    if (st.openCount >= MAX_OPEN) return ERROR_LIMIT;
    st.open[st.openCount++] = ++st.transactionCounter;
    if ((code = sign("Start", st.transactionCounter, clientId, clientIdLength, processData, processDataLength, processType, processTypeLength, &r)) != SE_OK)
        return code;
    memcpy(result, &r, sizeof r);
    result->transactionNumber = st.transactionCounter;
    return SE_OK;
}

int se_updateTransaction(const char *clientId, uint32_t clientIdLength, uint32_t transactionNumber, const char *processData,
                         uint32_t processDataLength, const char *processType, uint32_t processTypeLength, se_transaction_result_t *result) {
    int code = check_transaction(clientId, clientIdLength);
    if (code != SE_OK) return code;
    if (open_index(transactionNumber) < 0) return ERROR_TRANSACTION_NOT_OPEN;
    return sign("Update", transactionNumber, clientId, clientIdLength, processData, processDataLength, processType, processTypeLength, result);
}

int se_finishTransaction(const char *clientId, uint32_t clientIdLength, uint32_t transactionNumber, const char *processData,
                         uint32_t processDataLength, const char *processType, uint32_t processTypeLength, const char *additionalData,
                         uint32_t additionalDataLength, se_transaction_result_t *result) {
    int index, code = check_transaction(clientId, clientIdLength);
    (void)additionalData; (void)additionalDataLength;
    if (code != SE_OK) return code;
    if ((index = open_index(transactionNumber)) < 0) return ERROR_TRANSACTION_NOT_OPEN;
    st.open[index] = st.open[--st.openCount];
    return sign("Finish", transactionNumber, clientId, clientIdLength, processData, processDataLength, processType, processTypeLength, result);
}

/* ---------- Abfragen ---------- */
#define GETTER(name, type, value) int name(type *out) { REQUIRE_OPEN(); *out = (value); return SE_OK; }
GETTER(se_getMaxNumberOfClients, uint32_t, MAX_CLIENTS)
GETTER(se_getCurrentNumberOfClients, uint32_t, st.clientCount)
GETTER(se_getMaxNumberOfTransactions, uint32_t, MAX_OPEN)
GETTER(se_getCurrentNumberOfTransactions, uint32_t, st.openCount)
GETTER(se_getSupportedTransactionUpdateVariants, int32_t, 0)   /* signierte Updates */
GETTER(se_getTimeSyncVariant, int32_t, 3)                      /* Unix-Zeit */
GETTER(se_getTimeSyncInterval, uint32_t, 3600)
GETTER(se_getWearIndicator, uint32_t, 0)
GETTER(se_getTransactionCounter, uint32_t, st.transactionCounter)
GETTER(se_getTotalLogMemory, uint64_t, TOTAL_LOG_MEMORY)

int se_getAvailableLogMemory(uint64_t *out) {
    struct stat s; char p[1100];
    REQUIRE_OPEN();
    path_of(p, "tse.log");
    *out = TOTAL_LOG_MEMORY - (stat(p, &s) == 0 ? (uint64_t)s.st_size : 0);
    return SE_OK;
}

int se_getUniqueId(uint32_t *id) {
    uint8_t serial[32];
    REQUIRE_OPEN();
    serial_number(serial);
    *id = (uint32_t)serial[0] << 24 | (uint32_t)serial[1] << 16 | (uint32_t)serial[2] << 8 | serial[3];
    return SE_OK;
}

static int check_serial(const uint8_t *serialNumber, uint32_t length) {
    uint8_t serial[32];
    REQUIRE_OPEN();
    serial_number(serial);
    return length == 32 && !memcmp(serial, serialNumber, 32) ? SE_OK : ERROR_SERIAL_MISMATCH;
}

/* SEQUENCE { SEQUENCE { OCTET STRING serial, BOOLEAN TRUE } }: die Seriennummer steht ab Byte 6 */
int se_exportSerialNumbers(uint8_t **serialNumbers, uint32_t *serialNumbersLength) {
    uint8_t blob[41] = {0x30, 39, 0x30, 37, 0x04, 32};
    REQUIRE_OPEN();
    serial_number(blob + 6);
    memcpy(blob + 38, "\x01\x01\xff", 3);
    *serialNumbers = copy_out(blob, 41);
    *serialNumbersLength = 41;
    return SE_OK;
}

int se_getCertificateExpirationDate(const uint8_t *serialNumber, uint32_t serialNumberLength, int64_t *expirationDate) {
    int code = check_serial(serialNumber, serialNumberLength);
    if (code != SE_OK) return code;
    *expirationDate = st.createdAt + 8LL * 365 * 24 * 3600;
    return SE_OK;
}

int se_exportPublicKey(const uint8_t *serialNumber, uint32_t serialNumberLength, uint8_t **publicKey, int64_t *publicKeyLength) {
    uint8_t pk[65];
    int code = check_serial(serialNumber, serialNumberLength);
    if (code != SE_OK) return code;
    public_key(pk);
    *publicKey = copy_out(pk, 65);
    *publicKeyLength = 65;
    return SE_OK;
}

int se_getSignatureCounter(const uint8_t *serialNumber, uint32_t serialNumberLength, uint32_t *signatureCounter) {
    int code = check_serial(serialNumber, serialNumberLength);
    if (code != SE_OK) return code;
    *signatureCounter = st.signatureCounter;
    return SE_OK;
}

/* je Zuordnung ein SEQUENCE { SEQUENCE { OCTET STRING Seriennummer, PrintableString Client-ID } } */
int se_getERSMappings(uint8_t **mappings, uint32_t *mappingsLength) {
    uint8_t serial[32], *out;
    uint32_t i, n = 0;
    REQUIRE_OPEN();
    serial_number(serial);
    out = malloc(MAX_CLIENTS * 72 + 1);
    for (i = 0; i < st.clientCount; i++) {
        uint8_t len = (uint8_t)strlen(st.clients[i]);
        out[n++] = 0x30; out[n++] = 2 + 34 + 2 + len;
        out[n++] = 0x30; out[n++] = 34 + 2 + len;
        out[n++] = 0x04; out[n++] = 32; memcpy(out + n, serial, 32); n += 32;
        out[n++] = 0x13; out[n++] = len; memcpy(out + n, st.clients[i], len); n += len;
    }
    *mappings = out;
    *mappingsLength = n;
    return SE_OK;
}

/* SEQUENCE { OID ecdsa-plain-SHA256 0.4.0.127.0.7.1.1.4.1.3 } */
int se_getSignatureAlgorithm(uint8_t **algorithm, uint32_t *algorithmLength) {
    static const uint8_t oid[] = {0x30, 0x0c, 0x06, 0x0a, 0x04, 0x00, 0x7f, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x03};
    REQUIRE_OPEN();
    *algorithm = copy_out(oid, sizeof oid);
    *algorithmLength = sizeof oid;
    return SE_OK;
}

int se_getOpenTransactions(uint8_t **transactionNumbers, uint32_t *count) {
    REQUIRE_OPEN();
    *transactionNumbers = copy_out(st.open, st.openCount * 4);
    *count = st.openCount;
    return SE_OK;
}

/* ---------- Export als TAR ---------- */
typedef struct { uint8_t *data; size_t length, capacity; } buffer_t;

static void put(buffer_t *b, const void *data, size_t len) {
    if (b->length + len > b->capacity) {
        b->capacity = (b->length + len) * 2 + 4096;
        b->data = realloc(b->data, b->capacity);
    }
    memcpy(b->data + b->length, data, len);
    b->length += len;
}

static void tar_file(buffer_t *b, const char *name, const void *content, size_t len, int64_t mtime) {
    uint8_t header[512] = {0}, pad[512] = {0};
    unsigned sum = 0, i;
    snprintf((char *)header, 100, "%s", name);
    memcpy(header + 100, "0000644", 8);
    memcpy(header + 108, "0000000", 8);
    memcpy(header + 116, "0000000", 8);
    snprintf((char *)header + 124, 12, "%011o", (unsigned)len);
    snprintf((char *)header + 136, 12, "%011llo", (unsigned long long)mtime);
    memset(header + 148, ' ', 8);
    header[156] = '0';
    memcpy(header + 257, "ustar", 6);
    memcpy(header + 263, "00", 2);
    for (i = 0; i < 512; i++) sum += header[i];
    snprintf((char *)header + 148, 8, "%06o", sum);
    put(b, header, 512);
    put(b, content, len);
    if (len % 512) put(b, pad, 512 - len % 512);
}

static int tar_finish(buffer_t *b, uint8_t **data, uint32_t *length) {
    uint8_t zero[1024] = {0};
    put(b, zero, 1024);
    *data = b->data;
    *length = (uint32_t)b->length;
    return SE_OK;
}

int se_exportCertificates(uint8_t **certificates, uint32_t *certificatesLength) {
    buffer_t b = {0};
    uint8_t serial[32], pk[65];
    char name[100];
    REQUIRE_OPEN();
    serial_number(serial);
    public_key(pk);
    hex(name, serial, 32);
    strcat(name, "_X509.cer");
    tar_file(&b, name, pk, 65, st.createdAt);
    return tar_finish(&b, certificates, certificatesLength);
}

/* Protokollsätze aus tse.log, gefiltert; je Satz eine Datei im TAR */
int se_exportData(const char *clientId, uint32_t clientIdLength, uint32_t transactionNumber, uint32_t startTransactionNumber,
                  uint32_t endTransactionNumber, int64_t startDate, int64_t endDate, int32_t maximumNumberRecords,
                  uint8_t **data, uint32_t *dataLength) {
    buffer_t b = {0};
    char p[1100], *line = NULL, name[100], client[64], operation[16];
    size_t capacity = 0;
    ssize_t length;
    int32_t records = 0;
    FILE *f;
    REQUIRE_OPEN();
    path_of(p, "tse.log");
    if ((f = fopen(p, "rb"))) {
        while ((length = getline(&line, &capacity, f)) > 0 && (maximumNumberRecords <= 0 || records < maximumNumberRecords)) {
            unsigned txn, sig;
            long long logTime;
            if (sscanf(line, "%u|%u|%lld|%63[^|]|%15[^|]|", &txn, &sig, &logTime, client, operation) != 5) continue;
            if (clientIdLength && (strlen(client) != clientIdLength || memcmp(client, clientId, clientIdLength))) continue;
            if (transactionNumber != UINT32_MAX && txn != transactionNumber) continue;
            if (txn < startTransactionNumber || txn > endTransactionNumber || logTime < startDate || logTime > endDate) continue;
            snprintf(name, sizeof name, "Unixt_%lld_Sig-%u_Log-Tra_No-%u_%s_Client-%s.log", logTime, sig, txn, operation, client);
            tar_file(&b, name, line, (size_t)length, logTime);
            records++;
        }
        free(line);
        fclose(f);
    }
    return tar_finish(&b, data, dataLength);
}
