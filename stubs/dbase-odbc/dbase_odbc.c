/*
 * Stand-in for the "Microsoft dBase Driver (*.dbf)" ODBC driver, which the library's
 * ShapeFile.CreateDataFile (Dorsara/src/Gis/Shape/ShapeFile.cs) uses to write a shapefile's
 * .dbf attribute table. It is a small unixODBC driver (ANSI entry points; unixODBC maps the
 * caller's wide calls onto them) that runs the two statements that code sends, by writing a real
 * dBase III file in the folder given as DBQ= in the connection string:
 *
 *   CREATE TABLE NAME.dbf (COL text|numeric, ...)  - writes an empty table: a text column is
 *                                                    C(254), a numeric column is N(19,8)
 *   INSERT INTO NAME.dbf (COL, ...) VALUES(v, ...) - appends one record; each v is a number
 *                                                    written in the SQL text, or ? for the next
 *                                                    bound string parameter (bound as UTF-16,
 *                                                    SQL_C_WCHAR; unixODBC passes it on to this
 *                                                    ANSI driver as SQL_C_CHAR); a number
 *                                                    too wide for N(19,8) is written in
 *                                                    exponent form, e.g. 1.000000000000E+25
 *
 * Any other statement is refused with an error. Diagnostics go back through SQLError. Helpers are
 * static: an exported name called from inside the driver would bind to libodbc's copy.
 * Built with gcc into stubs/bin/libdbaseodbc.so; stubs/bin/odbcinst.ini registers it (ODBCSYSINI).
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sql.h>
#include <sqlext.h>

#define MAX_FIELDS 128
#define MAX_PARAMS 128
#define TEXT_WIDTH 254
#define NUM_WIDTH 19
#define NUM_DECIMALS 8

typedef struct {
    char state[6];
    char message[512];
    int set;
} diag_t;

typedef struct { diag_t diag; } env_t;

typedef struct {
    diag_t diag;
    char folder[1024];
} dbc_t;

typedef struct {
    SQLSMALLINT ctype;
    SQLPOINTER value;
    SQLLEN buflen;
    SQLLEN *ind;
} param_t;

typedef struct {
    diag_t diag;
    dbc_t *dbc;
    param_t params[MAX_PARAMS];
    int nparams;
    SQLLEN rows;
} stmt_t;

typedef struct {
    char name[11];
    char type;
    int width;
    int decimals;
} field_t;

static void set_diag(diag_t *d, const char *state, const char *message)
{
    snprintf(d->state, sizeof d->state, "%s", state);
    snprintf(d->message, sizeof d->message, "[dbase-odbc stand-in] %s", message);
    d->set = 1;
}

/* --- small SQL scanner ------------------------------------------------------------------- */

static const char *skip_ws(const char *p)
{
    while (*p && isspace((unsigned char)*p))
        p++;
    return p;
}

/* Matches a keyword case-insensitively and returns the text after it, or NULL. */
static const char *keyword(const char *p, const char *word)
{
    size_t n = strlen(word);
    p = skip_ws(p);
    if (strncasecmp(p, word, n) != 0 || isalnum((unsigned char)p[n]) || p[n] == '_')
        return NULL;
    return p + n;
}

/* Copies a name (table or column: up to whitespace, comma or parenthesis). */
static const char *name_token(const char *p, char *out, size_t outlen)
{
    size_t n = 0;
    p = skip_ws(p);
    while (*p && !isspace((unsigned char)*p) && *p != ',' && *p != '(' && *p != ')') {
        if (n + 1 < outlen)
            out[n++] = *p;
        p++;
    }
    out[n] = '\0';
    return p;
}

static const char *expect(const char *p, char c)
{
    p = skip_ws(p);
    return (*p == c) ? p + 1 : NULL;
}

/* --- dBase III file ---------------------------------------------------------------------- */

static void table_path(const dbc_t *dbc, const char *table, char *out, size_t outlen)
{
    char folder[1024];
    size_t n;
    char *c;
    snprintf(folder, sizeof folder, "%s", dbc->folder);
    for (c = folder; *c; c++)
        if (*c == '\\')
            *c = '/';
    n = strlen(folder);
    while (n > 1 && folder[n - 1] == '/')
        folder[--n] = '\0';
    snprintf(out, outlen, "%s/%s", folder, table);
}

static void put_u16(unsigned char *b, unsigned v) { b[0] = v & 0xff; b[1] = (v >> 8) & 0xff; }
static void put_u32(unsigned char *b, unsigned long v)
{
    b[0] = v & 0xff; b[1] = (v >> 8) & 0xff; b[2] = (v >> 16) & 0xff; b[3] = (v >> 24) & 0xff;
}
static unsigned get_u16(const unsigned char *b) { return b[0] | (b[1] << 8); }
static unsigned long get_u32(const unsigned char *b)
{
    return (unsigned long)b[0] | ((unsigned long)b[1] << 8) | ((unsigned long)b[2] << 16) | ((unsigned long)b[3] << 24);
}

static void put_date(unsigned char *b)
{
    time_t now = time(NULL);
    struct tm *t = localtime(&now);
    b[1] = (unsigned char)(t->tm_year);
    b[2] = (unsigned char)(t->tm_mon + 1);
    b[3] = (unsigned char)(t->tm_mday);
}

/* CREATE TABLE name (col type, ...) */
static int exec_create(stmt_t *s, const char *p)
{
    char table[256], col[64], type[64], path[1400];
    field_t fields[MAX_FIELDS];
    int nfields = 0, i, reclen = 1;
    unsigned char head[32], desc[32];
    FILE *f;

    p = name_token(p, table, sizeof table);
    if (!table[0] || !(p = expect(p, '('))) {
        set_diag(&s->diag, "42000", "CREATE TABLE: table name and column list expected");
        return 0;
    }
    for (;;) {
        p = name_token(p, col, sizeof col);
        p = name_token(p, type, sizeof type);
        if (!col[0] || !type[0] || nfields == MAX_FIELDS) {
            set_diag(&s->diag, "42000", "CREATE TABLE: column name and type expected");
            return 0;
        }
        if (strlen(col) > 10) {
            set_diag(&s->diag, "42000", "CREATE TABLE: a dBase column name has at most 10 characters");
            return 0;
        }
        memset(&fields[nfields], 0, sizeof fields[nfields]);
        strcpy(fields[nfields].name, col);
        if (strcasecmp(type, "text") == 0) {
            fields[nfields].type = 'C';
            fields[nfields].width = TEXT_WIDTH;
        } else if (strcasecmp(type, "numeric") == 0) {
            fields[nfields].type = 'N';
            fields[nfields].width = NUM_WIDTH;
            fields[nfields].decimals = NUM_DECIMALS;
        } else {
            set_diag(&s->diag, "42000", "CREATE TABLE: column type must be text or numeric");
            return 0;
        }
        reclen += fields[nfields].width;
        nfields++;
        p = skip_ws(p);
        if (*p == ',') { p++; continue; }
        if (*p == ')') break;
        set_diag(&s->diag, "42000", "CREATE TABLE: ',' or ')' expected");
        return 0;
    }

    table_path(s->dbc, table, path, sizeof path);
    if (!(f = fopen(path, "wb"))) {
        set_diag(&s->diag, "HY000", "CREATE TABLE: cannot create the file in the DBQ folder");
        return 0;
    }
    memset(head, 0, sizeof head);
    head[0] = 0x03;
    put_date(head);
    put_u32(head + 4, 0);
    put_u16(head + 8, 32 + 32 * nfields + 1);
    put_u16(head + 10, reclen);
    fwrite(head, 1, 32, f);
    for (i = 0; i < nfields; i++) {
        memset(desc, 0, sizeof desc);
        memcpy(desc, fields[i].name, strlen(fields[i].name));
        desc[11] = (unsigned char)fields[i].type;
        desc[16] = (unsigned char)fields[i].width;
        desc[17] = (unsigned char)fields[i].decimals;
        fwrite(desc, 1, 32, f);
    }
    fputc(0x0D, f);
    fputc(0x1A, f);
    fclose(f);
    s->rows = 0;
    return 1;
}

/* Reads the header and field descriptors of an existing table. */
static int read_header(FILE *f, unsigned char *head, field_t *fields, int *nfields)
{
    unsigned char desc[32];
    int n = 0;
    if (fread(head, 1, 32, f) != 32)
        return 0;
    while (n < MAX_FIELDS && fread(desc, 1, 1, f) == 1 && desc[0] != 0x0D) {
        if (fread(desc + 1, 1, 31, f) != 31)
            return 0;
        memset(&fields[n], 0, sizeof fields[n]);
        memcpy(fields[n].name, desc, 10);
        fields[n].type = (char)desc[11];
        fields[n].width = desc[16];
        fields[n].decimals = desc[17];
        n++;
    }
    *nfields = n;
    return n > 0;
}

/* Writes a bound string parameter into a character field, left-aligned and padded with spaces.
   The caller binds UTF-16 (SQL_C_WCHAR); unixODBC hands it to this ANSI driver as SQL_C_CHAR
   bytes. A UTF-16 buffer is still taken, code units below 256 as Latin-1 bytes, others as '?'. */
static int put_param(stmt_t *s, int index, char *dest, int width)
{
    param_t *prm;
    SQLLEN len, i, unit;
    if (index >= s->nparams || !s->params[index].value) {
        set_diag(&s->diag, "07002", "INSERT: a ? has no bound parameter");
        return 0;
    }
    prm = &s->params[index];
    if (prm->ctype != SQL_C_CHAR && prm->ctype != SQL_C_WCHAR) {
        set_diag(&s->diag, "HYC00", "INSERT: parameters must be bound as SQL_C_CHAR or SQL_C_WCHAR");
        return 0;
    }
    unit = (prm->ctype == SQL_C_WCHAR) ? (SQLLEN)sizeof(SQLWCHAR) : 1;
    if (prm->ind && *prm->ind == SQL_NULL_DATA)
        len = 0;
    else if (!prm->ind || *prm->ind == SQL_NTS) {
        if (unit == 1)
            len = (SQLLEN)strlen((const char *)prm->value);
        else
            for (len = 0; ((const SQLWCHAR *)prm->value)[len]; len++)
                ;
    } else
        len = *prm->ind / unit;
    for (i = 0; i < len && i < width; i++) {
        if (unit == 1)
            dest[i] = ((const char *)prm->value)[i];
        else {
            SQLWCHAR w = ((const SQLWCHAR *)prm->value)[i];
            dest[i] = (w < 256) ? (char)w : '?';
        }
    }
    return 1;
}

/* INSERT INTO name (col, ...) VALUES(v, ...) */
static int exec_insert(stmt_t *s, const char *p)
{
    char table[256], path[1400], cols[MAX_FIELDS][64], value[64], num[64];
    field_t fields[MAX_FIELDS];
    unsigned char head[32];
    int ncols = 0, nfields, i, j, offset, nextparam = 0;
    unsigned long nrecs;
    unsigned headlen, reclen;
    char *record;
    FILE *f;

    p = name_token(p, table, sizeof table);
    if (!table[0] || !(p = expect(p, '('))) {
        set_diag(&s->diag, "42000", "INSERT: table name and column list expected");
        return 0;
    }
    for (;;) {
        if (ncols == MAX_FIELDS) {
            set_diag(&s->diag, "42000", "INSERT: too many columns");
            return 0;
        }
        p = name_token(p, cols[ncols], sizeof cols[ncols]);
        if (!cols[ncols][0]) {
            set_diag(&s->diag, "42000", "INSERT: column name expected");
            return 0;
        }
        ncols++;
        p = skip_ws(p);
        if (*p == ',') { p++; continue; }
        if (*p == ')') { p++; break; }
        set_diag(&s->diag, "42000", "INSERT: ',' or ')' expected in the column list");
        return 0;
    }
    if (!(p = keyword(p, "VALUES")) || !(p = expect(p, '('))) {
        set_diag(&s->diag, "42000", "INSERT: VALUES( expected");
        return 0;
    }

    table_path(s->dbc, table, path, sizeof path);
    if (!(f = fopen(path, "r+b"))) {
        set_diag(&s->diag, "42S02", "INSERT: no such table in the DBQ folder");
        return 0;
    }
    if (!read_header(f, head, fields, &nfields)) {
        fclose(f);
        set_diag(&s->diag, "HY000", "INSERT: not a dBase III table");
        return 0;
    }
    nrecs = get_u32(head + 4);
    headlen = get_u16(head + 8);
    reclen = get_u16(head + 10);
    record = malloc(reclen);
    memset(record, ' ', reclen);

    for (i = 0; i < ncols; i++) {
        p = name_token(p, value, sizeof value);
        for (j = 0, offset = 1; j < nfields && strcasecmp(fields[j].name, cols[i]) != 0; j++)
            offset += fields[j].width;
        if (j == nfields || !value[0]) {
            set_diag(&s->diag, j == nfields ? "42S22" : "42000", j == nfields ? "INSERT: no such column" : "INSERT: value expected");
            goto fail;
        }
        if (strcmp(value, "?") == 0) {
            if (fields[j].type != 'C') {
                set_diag(&s->diag, "22018", "INSERT: a parameter goes into a text column only");
                goto fail;
            }
            if (!put_param(s, nextparam++, record + offset, fields[j].width))
                goto fail;
        } else {
            char *end;
            double d = strtod(value, &end);
            int prec = fields[j].width - 7;
            if (*end || fields[j].type != 'N') {
                set_diag(&s->diag, "22018", "INSERT: a number goes into a numeric column only");
                goto fail;
            }
            /* A number too wide in fixed notation is written in exponent form, as dBASE III
               does, with as many digits as the column holds (-d.dddE+dd takes 7 besides them). */
            if (snprintf(num, sizeof num, "%*.*f", fields[j].width, fields[j].decimals, d) > fields[j].width)
                while (prec >= 0 && snprintf(num, sizeof num, "%*.*E", fields[j].width, prec, d) > fields[j].width)
                    prec--;
            if (prec < 0) {
                set_diag(&s->diag, "22003", "INSERT: number too wide for the column");
                goto fail;
            }
            memcpy(record + offset, num, fields[j].width);
        }
        p = skip_ws(p);
        if (*p == ',' && i + 1 < ncols) { p++; continue; }
        if (*p == ')' && i + 1 == ncols) break;
        set_diag(&s->diag, "21S01", "INSERT: the value list does not match the column list");
        goto fail;
    }

    fseek(f, (long)(headlen + nrecs * reclen), SEEK_SET);
    fwrite(record, 1, reclen, f);
    fputc(0x1A, f);
    put_date(head);
    put_u32(head + 4, nrecs + 1);
    fseek(f, 0, SEEK_SET);
    fwrite(head, 1, 32, f);
    fclose(f);
    free(record);
    s->rows = 1;
    return 1;

fail:
    fclose(f);
    free(record);
    return 0;
}

/* --- ODBC entry points ------------------------------------------------------------------- */

SQLRETURN SQL_API SQLAllocHandle(SQLSMALLINT HandleType, SQLHANDLE InputHandle, SQLHANDLE *OutputHandle)
{
    void *h = NULL;
    switch (HandleType) {
    case SQL_HANDLE_ENV: h = calloc(1, sizeof(env_t)); break;
    case SQL_HANDLE_DBC: h = calloc(1, sizeof(dbc_t)); break;
    case SQL_HANDLE_STMT:
        h = calloc(1, sizeof(stmt_t));
        if (h)
            ((stmt_t *)h)->dbc = (dbc_t *)InputHandle;
        break;
    default: return SQL_ERROR;
    }
    if (!h)
        return SQL_ERROR;
    *OutputHandle = h;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLFreeHandle(SQLSMALLINT HandleType, SQLHANDLE Handle)
{
    (void)HandleType;
    free(Handle);
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLFreeStmt(SQLHSTMT StatementHandle, SQLUSMALLINT Option)
{
    stmt_t *s = (stmt_t *)StatementHandle;
    if (Option == SQL_DROP)
        free(s);
    else if (Option == SQL_RESET_PARAMS)
        s->nparams = 0;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLDriverConnect(SQLHDBC ConnectionHandle, SQLHWND WindowHandle,
    SQLCHAR *InConnectionString, SQLSMALLINT StringLength1, SQLCHAR *OutConnectionString,
    SQLSMALLINT BufferLength, SQLSMALLINT *StringLength2Ptr, SQLUSMALLINT DriverCompletion)
{
    dbc_t *d = (dbc_t *)ConnectionHandle;
    char in[2048];
    const char *p;
    size_t n;
    (void)WindowHandle; (void)DriverCompletion;
    n = (StringLength1 == SQL_NTS) ? strlen((char *)InConnectionString) : (size_t)StringLength1;
    if (n >= sizeof in)
        n = sizeof in - 1;
    memcpy(in, InConnectionString, n);
    in[n] = '\0';
    d->folder[0] = '\0';
    for (p = in; *p; ) {
        const char *end = strchr(p, ';');
        size_t len = end ? (size_t)(end - p) : strlen(p);
        if (len > 4 && strncasecmp(p, "DBQ=", 4) == 0 && len - 4 < sizeof d->folder) {
            memcpy(d->folder, p + 4, len - 4);
            d->folder[len - 4] = '\0';
        }
        p += len + (end ? 1 : 0);
    }
    if (!d->folder[0]) {
        set_diag(&d->diag, "08001", "the connection string has no DBQ folder");
        return SQL_ERROR;
    }
    if (OutConnectionString && BufferLength > 0)
        snprintf((char *)OutConnectionString, BufferLength, "%s", in);
    if (StringLength2Ptr)
        *StringLength2Ptr = (SQLSMALLINT)n;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLDisconnect(SQLHDBC ConnectionHandle)
{
    (void)ConnectionHandle;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLBindParameter(SQLHSTMT hstmt, SQLUSMALLINT ipar, SQLSMALLINT fParamType,
    SQLSMALLINT fCType, SQLSMALLINT fSqlType, SQLULEN cbColDef, SQLSMALLINT ibScale,
    SQLPOINTER rgbValue, SQLLEN cbValueMax, SQLLEN *pcbValue)
{
    stmt_t *s = (stmt_t *)hstmt;
    (void)fParamType; (void)fSqlType; (void)cbColDef; (void)ibScale;
    if (ipar < 1 || ipar > MAX_PARAMS) {
        set_diag(&s->diag, "07009", "parameter number out of range");
        return SQL_ERROR;
    }
    s->params[ipar - 1].ctype = fCType;
    s->params[ipar - 1].value = rgbValue;
    s->params[ipar - 1].buflen = cbValueMax;
    s->params[ipar - 1].ind = pcbValue;
    if (ipar > s->nparams)
        s->nparams = ipar;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLExecDirect(SQLHSTMT StatementHandle, SQLCHAR *StatementText, SQLINTEGER TextLength)
{
    stmt_t *s = (stmt_t *)StatementHandle;
    char *sql;
    const char *p;
    size_t n = (TextLength == SQL_NTS) ? strlen((char *)StatementText) : (size_t)TextLength;
    int ok;
    sql = malloc(n + 1);
    memcpy(sql, StatementText, n);
    sql[n] = '\0';
    s->rows = -1;
    if ((p = keyword(sql, "CREATE")) && (p = keyword(p, "TABLE")))
        ok = exec_create(s, p);
    else if ((p = keyword(sql, "INSERT")) && (p = keyword(p, "INTO")))
        ok = exec_insert(s, p);
    else {
        set_diag(&s->diag, "42000", "only CREATE TABLE and INSERT INTO are supported");
        ok = 0;
    }
    free(sql);
    return ok ? SQL_SUCCESS : SQL_ERROR;
}

SQLRETURN SQL_API SQLRowCount(SQLHSTMT StatementHandle, SQLLEN *RowCount)
{
    *RowCount = ((stmt_t *)StatementHandle)->rows;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLNumResultCols(SQLHSTMT StatementHandle, SQLSMALLINT *ColumnCount)
{
    (void)StatementHandle;
    *ColumnCount = 0;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLMoreResults(SQLHSTMT StatementHandle)
{
    (void)StatementHandle;
    return SQL_NO_DATA;
}

SQLRETURN SQL_API SQLError(SQLHENV EnvironmentHandle, SQLHDBC ConnectionHandle, SQLHSTMT StatementHandle,
    SQLCHAR *Sqlstate, SQLINTEGER *NativeError, SQLCHAR *MessageText, SQLSMALLINT BufferLength,
    SQLSMALLINT *TextLength)
{
    diag_t *d;
    if (StatementHandle)
        d = &((stmt_t *)StatementHandle)->diag;
    else if (ConnectionHandle)
        d = &((dbc_t *)ConnectionHandle)->diag;
    else if (EnvironmentHandle)
        d = &((env_t *)EnvironmentHandle)->diag;
    else
        return SQL_INVALID_HANDLE;
    if (!d->set)
        return SQL_NO_DATA;
    if (Sqlstate)
        memcpy(Sqlstate, d->state, 6);
    if (NativeError)
        *NativeError = 0;
    if (MessageText && BufferLength > 0)
        snprintf((char *)MessageText, BufferLength, "%s", d->message);
    if (TextLength)
        *TextLength = (SQLSMALLINT)strlen(d->message);
    d->set = 0;
    return SQL_SUCCESS;
}
