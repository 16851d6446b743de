/*
 * SQLite.Interop.c - a stand-in for System.Data.SQLite's native SQLite.Interop
 * library, written for this project. The NuGet package System.Data.SQLite.Core
 * 1.0.111 ships that library for x64 only; this file provides the entry points
 * that System.Data.SQLite.dll 1.0.111 P/Invokes from "SQLite.Interop.dll" on
 * top of the system's libsqlite3 (Debian: libsqlite3-dev), so it builds on
 * any architecture gcc and Debian support. See build.sh.
 *
 * The plain sqlite3_* imports (sqlite3_step, sqlite3_bind_int, ...) are not
 * repeated here: this library is linked against libsqlite3, and Mono's lookup
 * in it (dlsym on its handle) also searches its dependencies. Only names that
 * libsqlite3 lacks are defined: the *_interop and interop_* helpers (most
 * return a string plus its length in bytes through an out int), the
 * disposable-module pair, and sqlite3_key/rekey and sqlite3_win32_* (called
 * only for encrypted databases / on Windows).
 *
 * On open (unless the connection says NoExtensionFunctions) it registers the
 * SQL functions that System.Data.SQLite.EF6's generated SQL calls and plain
 * SQLite lacks: last_rows_affected() (after every INSERT/UPDATE it makes),
 * charindex(needle, haystack[, start]) (IndexOf, Contains/StartsWith with a
 * parameter) and reverse(text) (EndsWith with a parameter).
 */
#include <sqlite3.h>
#include <stddef.h>
#include <string.h>

/* ---- SQL functions used by the EF6 provider ---------------------------- */

/* last_rows_affected(): rows changed by the last INSERT/UPDATE/DELETE. */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  (void)argc; (void)argv;
  sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

/* charindex(needle, haystack[, start]): 1-based character position of needle
 * in haystack at or after character start (clamped to 1), 0 when absent,
 * NULL when an argument is NULL. Case-sensitive; an empty needle is found at
 * start, as .NET's IndexOf would have it. */
static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *needle = sqlite3_value_text(argv[0]);
  int nn = sqlite3_value_bytes(argv[0]);
  const unsigned char *hay = sqlite3_value_text(argv[1]);
  int nh = sqlite3_value_bytes(argv[1]);
  sqlite3_int64 start = 1, pos = 1;
  int i = 0;
  if (!needle || !hay || (argc > 2 && sqlite3_value_type(argv[2]) == SQLITE_NULL))
    return; /* result stays NULL */
  if (argc > 2 && (start = sqlite3_value_int64(argv[2])) < 1)
    start = 1;
  for (;;) {
    if (pos >= start && i + nn <= nh && memcmp(hay + i, needle, nn) == 0) {
      sqlite3_result_int64(ctx, pos);
      return;
    }
    if (i >= nh)
      break;
    do i++; while (i < nh && (hay[i] & 0xC0) == 0x80); /* next UTF-8 char */
    pos++;
  }
  sqlite3_result_int(ctx, 0);
}

/* reverse(text): the characters (UTF-8 code points) in reverse order. */
static void reverse(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *s = sqlite3_value_text(argv[0]);
  int n = sqlite3_value_bytes(argv[0]), i = 0, k;
  char *out;
  (void)argc;
  if (!s)
    return; /* NULL */
  if (!(out = sqlite3_malloc(n + 1))) {
    sqlite3_result_error_nomem(ctx);
    return;
  }
  for (; i < n; i += k) {
    for (k = 1; i + k < n && (s[i + k] & 0xC0) == 0x80; k++) {}
    memcpy(out + n - i - k, s + i, k);
  }
  sqlite3_result_text(ctx, out, n, sqlite3_free);
}

static int register_functions(sqlite3 *db)
{
  int rc = sqlite3_create_function(db, "last_rows_affected", 0, SQLITE_UTF8, 0,
                                   last_rows_affected, 0, 0);
  if (rc == SQLITE_OK)
    rc = sqlite3_create_function(db, "charindex", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC,
                                 0, charindex, 0, 0);
  if (rc == SQLITE_OK)
    rc = sqlite3_create_function(db, "charindex", 3, SQLITE_UTF8 | SQLITE_DETERMINISTIC,
                                 0, charindex, 0, 0);
  if (rc == SQLITE_OK)
    rc = sqlite3_create_function(db, "reverse", 1, SQLITE_UTF8 | SQLITE_DETERMINISTIC,
                                 0, reverse, 0, 0);
  return rc;
}

/* ---- library information ---------------------------------------------- */

const char *interop_libversion(void) { return "1.0.111.0"; }
const char *interop_sourceid(void)
{
  return "SQLite.Interop stand-in (stubs/SQLite.Interop) over the system libsqlite3";
}
const char *interop_compileoption_get(int n) { return sqlite3_compileoption_get(n); }
int interop_compileoption_used(const char *name) { return sqlite3_compileoption_used(name); }

/* ---- connections --------------------------------------------------------- */

int sqlite3_open_interop(const char *filename, const char *vfs, int flags,
                         int extFuncs, sqlite3 **pDb)
{
  int rc = sqlite3_open_v2(filename, pDb, flags, vfs);
  if (rc == SQLITE_OK && extFuncs)
    rc = register_functions(*pDb);
  if (rc != SQLITE_OK && *pDb) { /* the caller throws and never closes it */
    sqlite3_close(*pDb);
    *pDb = 0;
  }
  return rc;
}

/* UTF-16 mode: same open; a database created by it is given UTF-16 text. */
int sqlite3_open16_interop(const char *filename, const char *vfs, int flags,
                           int extFuncs, sqlite3 **pDb)
{
  int rc = sqlite3_open_interop(filename, vfs, flags, extFuncs, pDb);
  if (rc == SQLITE_OK)
    rc = sqlite3_exec(*pDb, "PRAGMA encoding = 'UTF-16'", 0, 0, 0);
  if (rc != SQLITE_OK && *pDb) {
    sqlite3_close(*pDb);
    *pDb = 0;
  }
  return rc;
}

/* close_v2: statements still held by the managed side are finalized later. */
int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }

const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
  const char *s = sqlite3_errmsg(db);
  *len = s ? (int)strlen(s) : 0;
  return s;
}

/* ---- statements ---------------------------------------------------------- */

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes,
                            sqlite3_stmt **pStmt, const char **pTail, int *nTail)
{
  int rc = sqlite3_prepare_v2(db, sql, nBytes, pStmt, pTail);
  *nTail = *pTail ? nBytes - (int)(*pTail - sql) : 0;
  return rc;
}

int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }

/* Helpers for the "string plus byte length" convention. */
static const char *with_len8(const char *s, int *len)
{
  *len = s ? (int)strlen(s) : 0;
  return s;
}

static const void *with_len16(const void *s, int *len)
{
  const unsigned short *p = s;
  int n = 0;
  if (p)
    while (p[n]) n++;
  *len = n * 2;
  return s;
}

#define NAME_INTEROP(fn)                                                       \
  const char *fn##_interop(sqlite3_stmt *stmt, int i, int *len)                \
  { return with_len8(fn(stmt, i), len); }                                      \
  const void *fn##16_interop(sqlite3_stmt *stmt, int i, int *len)              \
  { return with_len16(fn##16(stmt, i), len); }

NAME_INTEROP(sqlite3_column_name)
NAME_INTEROP(sqlite3_column_decltype)
NAME_INTEROP(sqlite3_column_database_name)
NAME_INTEROP(sqlite3_column_table_name)
NAME_INTEROP(sqlite3_column_origin_name)

const char *sqlite3_bind_parameter_name_interop(sqlite3_stmt *stmt, int i, int *len)
{
  return with_len8(sqlite3_bind_parameter_name(stmt, i), len);
}

/* Text first, then its size (sqlite3_column_bytes after a conversion). */
const unsigned char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *len)
{
  const unsigned char *s = sqlite3_column_text(stmt, i);
  *len = sqlite3_column_bytes(stmt, i);
  return s;
}

const void *sqlite3_column_text16_interop(sqlite3_stmt *stmt, int i, int *len)
{
  const void *s = sqlite3_column_text16(stmt, i);
  *len = sqlite3_column_bytes16(stmt, i);
  return s;
}

const unsigned char *sqlite3_value_text_interop(sqlite3_value *v, int *len)
{
  const unsigned char *s = sqlite3_value_text(v);
  *len = sqlite3_value_bytes(v);
  return s;
}

const void *sqlite3_value_text16_interop(sqlite3_value *v, int *len)
{
  const void *s = sqlite3_value_text16(v);
  *len = sqlite3_value_bytes16(v);
  return s;
}

/* ---- schema information ---------------------------------------------------- */

int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName,
    const char *table, const char *column, const char **dataType,
    const char **collSeq, int *notNull, int *primaryKey, int *autoInc,
    int *dtLen, int *csLen)
{
  int rc = sqlite3_table_column_metadata(db, dbName, table, column, dataType,
                                         collSeq, notNull, primaryKey, autoInc);
  with_len8(rc == SQLITE_OK ? *dataType : 0, dtLen);
  with_len8(rc == SQLITE_OK ? *collSeq : 0, csLen);
  return rc;
}

/* Sort order (0 ASC, 1 DESC), conflict action (2 = abort for a unique index,
 * 0 none otherwise) and collation of one column of an index, read with
 * PRAGMA index_xinfo / index_list. The collation string stays valid until the
 * next call on the same thread. */
int sqlite3_index_column_info_interop(sqlite3 *db, const char *dbName,
    const char *index, const char *column, int *sortOrder, int *onError,
    const char **collation, int *collLen)
{
  static __thread char *coll;
  sqlite3_stmt *stmt;
  char *sql = sqlite3_mprintf(
      "SELECT x.\"desc\", x.coll, (SELECT l.\"unique\" FROM pragma_index_list("
      "(SELECT tbl_name FROM \"%w\".sqlite_master WHERE type = 'index' AND name = ?2),"
      " ?1) l WHERE l.name = ?2) FROM pragma_index_xinfo(?2, ?1) x WHERE x.name = ?3",
      dbName ? dbName : "main");
  int rc = sql ? sqlite3_prepare_v2(db, sql, -1, &stmt, 0) : SQLITE_NOMEM;
  sqlite3_free(sql);
  if (rc != SQLITE_OK)
    return rc;
  sqlite3_bind_text(stmt, 1, dbName ? dbName : "main", -1, SQLITE_STATIC);
  sqlite3_bind_text(stmt, 2, index, -1, SQLITE_STATIC);
  sqlite3_bind_text(stmt, 3, column, -1, SQLITE_STATIC);
  rc = sqlite3_step(stmt);
  if (rc == SQLITE_ROW) {
    *sortOrder = sqlite3_column_int(stmt, 0);
    *onError = sqlite3_column_int(stmt, 2) ? 2 : 0;
    sqlite3_free(coll);
    coll = sqlite3_mprintf("%s", (const char *)sqlite3_column_text(stmt, 1));
    *collation = with_len8(coll, collLen);
    rc = SQLITE_OK;
  } else if (rc == SQLITE_DONE) {
    rc = SQLITE_ERROR; /* no such index or column */
  }
  sqlite3_finalize(stmt);
  return rc;
}

/* The rowid of a table row under a statement's cursor needs SQLite's private
 * VDBE structures, which the public API does not expose: report "no cursor",
 * so System.Data.SQLite's KeyInfo reader gets no hidden rowid values. */
int sqlite3_table_cursor_interop(sqlite3_stmt *stmt, int iDb, int rootPage)
{
  (void)stmt; (void)iDb; (void)rootPage;
  return -1;
}

int sqlite3_cursor_rowid_interop(sqlite3_stmt *stmt, int cursor, sqlite3_int64 *rowid)
{
  (void)stmt; (void)cursor; (void)rowid;
  return SQLITE_ERROR;
}

/* ---- user-defined functions and collations ------------------------------- */

/* needCollSeq: the public API cannot hand a function its collating sequence;
 * sqlite3_context_collseq_interop / collcompare_interop below work with BINARY. */
int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArgs,
    int eTextRep, void *pUser,
    void (*xFunc)(sqlite3_context *, int, sqlite3_value **),
    void (*xStep)(sqlite3_context *, int, sqlite3_value **),
    void (*xFinal)(sqlite3_context *), int needCollSeq)
{
  (void)needCollSeq;
  return sqlite3_create_function(db, name, nArgs, eTextRep, pUser, xFunc, xStep, xFinal);
}

/* Collation sequence of a function call: BINARY (type 1), UTF-8 (enc 1). */
const char *sqlite3_context_collseq_interop(sqlite3_context *ctx, int *type,
                                            int *enc, int *len)
{
  (void)ctx;
  *type = 1;
  *enc = SQLITE_UTF8;
  return with_len8("BINARY", len);
}

/* Compare two strings with that (BINARY) collation. */
int sqlite3_context_collcompare_interop(sqlite3_context *ctx, const void *p1,
                                        int n1, const void *p2, int n2)
{
  int c = n1 > 0 && n2 > 0 ? memcmp(p1, p2, n1 < n2 ? n1 : n2) : 0;
  (void)ctx;
  return c ? (c < 0 ? -1 : 1) : (n1 > n2) - (n1 < n2);
}

/* ---- memory, backups, blobs --------------------------------------------- */

int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }
int sqlite3_backup_finish_interop(sqlite3_backup *b) { return sqlite3_backup_finish(b); }
int sqlite3_blob_close_interop(sqlite3_blob *b) { return sqlite3_blob_close(b); }

/* ---- virtual table modules that the managed side can dispose --------------- */

/* The managed sqlite3_module is a version-2 layout (no xShadowName) and is a
 * temporary copy, so it is copied here. SQLite gets this wrapper as client
 * data; xCreate/xConnect go through it to hand the caller's client data on and
 * to refuse new tables once disposed. SQLite frees it (module_free) when the
 * module is dropped: on disposal or when the connection closes. */
typedef struct DisposableModule {
  sqlite3_module m;
  int (*xCreate)(sqlite3 *, void *, int, const char *const *, sqlite3_vtab **, char **);
  int (*xConnect)(sqlite3 *, void *, int, const char *const *, sqlite3_vtab **, char **);
  void *pAux;
  void (*xDestroy)(void *);
  sqlite3 *db;
  int disposed;
  char name[1];
} DisposableModule;

static int module_create(sqlite3 *db, void *p, int argc, const char *const *argv,
                         sqlite3_vtab **vt, char **err)
{
  DisposableModule *w = p;
  if (w->disposed) {
    *err = sqlite3_mprintf("module \"%s\" has been disposed", w->name);
    return SQLITE_ERROR;
  }
  return w->xCreate(db, w->pAux, argc, argv, vt, err);
}

static int module_connect(sqlite3 *db, void *p, int argc, const char *const *argv,
                          sqlite3_vtab **vt, char **err)
{
  DisposableModule *w = p;
  if (w->disposed) {
    *err = sqlite3_mprintf("module \"%s\" has been disposed", w->name);
    return SQLITE_ERROR;
  }
  return w->xConnect(db, w->pAux, argc, argv, vt, err);
}

static void module_free(void *p)
{
  DisposableModule *w = p;
  if (w->xDestroy)
    w->xDestroy(w->pAux);
  sqlite3_free(w);
}

void *sqlite3_create_disposable_module(sqlite3 *db, const char *name,
    const sqlite3_module *module, void *pAux, void (*xDestroy)(void *))
{
  size_t n = strlen(name);
  DisposableModule *w = sqlite3_malloc64(sizeof *w + n);
  if (!w)
    return 0;
  memset(w, 0, sizeof *w);
  memcpy(&w->m, module, offsetof(sqlite3_module, xShadowName));
  if (w->m.iVersion > 2)
    w->m.iVersion = 2;
  w->xCreate = module->xCreate;
  w->xConnect = module->xConnect;
  /* keep xCreate == xConnect (eponymous) and a NULL xCreate (eponymous-only) */
  w->m.xConnect = module->xConnect ? module_connect : 0;
  w->m.xCreate = module->xCreate == module->xConnect ? w->m.xConnect
                 : module->xCreate ? module_create : 0;
  w->pAux = pAux;
  w->xDestroy = xDestroy;
  w->db = db;
  memcpy(w->name, name, n + 1);
  /* on failure SQLite calls module_free itself */
  return sqlite3_create_module_v2(db, name, &w->m, w, module_free) == SQLITE_OK ? w : 0;
}

/* Called only while the module is still registered (the managed side learns
 * of SQLite dropping it through xDestroy). No more calls to the managed
 * destroy callback; drop the module, and SQLite frees the wrapper once no
 * table uses it any more. */
void sqlite3_dispose_module(void *p)
{
  DisposableModule *w = p;
  if (!w)
    return;
  w->disposed = 1;
  w->xDestroy = 0;
  sqlite3_create_module_v2(w->db, w->name, 0, 0, 0);
}

/* ---- encryption and Windows-only entry points ---------------------------- */

/* The system libsqlite3 has no encryption codec: a password cannot be used. */
int sqlite3_key(sqlite3 *db, const void *key, int keyLen)
{
  (void)db; (void)key; (void)keyLen;
  return SQLITE_ERROR;
}

int sqlite3_rekey(sqlite3 *db, const void *key, int keyLen)
{
  (void)db; (void)key; (void)keyLen;
  return SQLITE_ERROR;
}

/* System.Data.SQLite calls these three only on Windows. There is no private
 * Win32 heap here (SQLite uses the C library's malloc): compacting releases
 * what SQLite can spare; resetting has nothing to do. */
int sqlite3_win32_compact_heap(unsigned int *largest)
{
  sqlite3_release_memory(0x7fffffff);
  *largest = 0;
  return SQLITE_OK;
}

int sqlite3_win32_reset_heap(void) { return SQLITE_OK; }

/* Sets sqlite3_data_directory (type 1) or sqlite3_temp_directory (type 2) from
 * a UTF-16 string (NULL resets it); SQLite itself converts it to UTF-8. */
int sqlite3_win32_set_directory(unsigned long type, void *value)
{
  char **dir = (unsigned int)type == SQLITE_WIN32_DATA_DIRECTORY_TYPE ? &sqlite3_data_directory
             : (unsigned int)type == SQLITE_WIN32_TEMP_DIRECTORY_TYPE ? &sqlite3_temp_directory : 0;
  char *utf8 = 0;
  if (!dir)
    return SQLITE_ERROR;
  if (value) {
    sqlite3 *mem;
    sqlite3_stmt *stmt = 0;
    int rc = sqlite3_open(":memory:", &mem);
    if (rc == SQLITE_OK)
      rc = sqlite3_prepare_v2(mem, "SELECT ?", -1, &stmt, 0);
    if (rc == SQLITE_OK)
      rc = sqlite3_bind_text16(stmt, 1, value, -1, SQLITE_STATIC);
    if (rc == SQLITE_OK && sqlite3_step(stmt) == SQLITE_ROW)
      utf8 = sqlite3_mprintf("%s", (const char *)sqlite3_column_text(stmt, 0));
    sqlite3_finalize(stmt);
    sqlite3_close(mem);
    if (!utf8)
      return rc == SQLITE_OK ? SQLITE_NOMEM : rc;
  }
  sqlite3_free(*dir);
  *dir = utf8;
  return SQLITE_OK;
}
