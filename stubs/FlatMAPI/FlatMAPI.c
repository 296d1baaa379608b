/*
 * Stand-in for FlatMAPI.dll (the flat C layer over MAPI that DotMAPI imports) and for the MAPI
 * message store behind it. Built as libFlatMAPI.so, the name Mono probes for DllImport("FlatMAPI.dll").
 *
 * Each mail profile gets one message store held in memory for the life of the process: a folder
 * tree (root, Inbox, Outbox, Sent Items, Deleted Items, ...), messages as property bags, and their
 * recipients. A profile exists when its key exists under HKCU\Software\Microsoft\Windows NT\
 * CurrentVersion\Windows Messaging Subsystem\Profiles, as Mono's registry keeps it in
 * ~/.mono/registry. Sending moves the message to Sent Items and writes it as a .eml file into the
 * spool folder $FLATMAPI_SPOOL (default ~/.flatmapi/spool). Messages carry attachments. The address
 * book is the store's own: a root container holding the Global Address List (the profile's user) and
 * Contacts (the contacts and distribution lists of the store's Contacts folder); OpenItem opens its
 * entries and one-off addresses as well as messages. The profile has no public folders store. Tables
 * evaluate the restrictions DotMAPI builds (FilterKinds.cs, 24-byte records). ShowAddressDialog and
 * SelectUsersFromDialog stand in for the MAPI host's own address dialogs: they show none, the first
 * returns S_OK and the second an empty recipient list. An item exported to a "doc file" is this
 * stand-in's own item file, which ImportItemFromDocFile reads back; GenerateXML writes a folder's
 * folder.xml. File names may use backslashes, as DotMAPI builds them.
 *
 * Property values use the layouts of DotMAPI's own marshalling (PropValWriter/PropValReader): the
 * tag at +0 and the value at +8; a binary's or a multi-value's count at +8 and its pointer at +12
 * (a whole, unaligned pointer); multi-valued strings as an array of pointers and multi-valued
 * binaries as records of a 32-bit count and an unaligned pointer; PT_STRING8 as UTF-8 and PT_UNICODE
 * as UTF-16. Property id lists are a 32-bit count followed by the tags.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <regex.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

typedef int32_t HRESULT;

#define S_OK                    0
#define E_INVALIDARG            ((HRESULT)0x80070057)
#define MAPI_E_NO_ACCESS        ((HRESULT)0x80070005)
#define MAPI_E_NO_SUPPORT       ((HRESULT)0x80040102)
#define MAPI_E_INVALID_ENTRYID  ((HRESULT)0x80040107)
#define MAPI_E_INVALID_OBJECT   ((HRESULT)0x80040108)
#define MAPI_E_OBJECT_DELETED   ((HRESULT)0x8004010A)
#define MAPI_E_NOT_FOUND        ((HRESULT)0x8004010F)
#define MAPI_E_LOGON_FAILED     ((HRESULT)0x80040111)
#define MAPI_E_DISK_ERROR       ((HRESULT)0x80040116)
#define MAPI_E_TOO_COMPLEX      ((HRESULT)0x80040117)
#define MAPI_E_COMPUTED         ((HRESULT)0x8004011A)
#define MAPI_E_COLLISION        ((HRESULT)0x80040604)
#define MAPI_E_NOT_INITIALIZED  ((HRESULT)0x80040605)
#define MAPI_E_NO_RECIPIENTS    ((HRESULT)0x80040607)
#define MAPI_E_HAS_FOLDERS      ((HRESULT)0x80040609)
#define MAPI_E_HAS_MESSAGES     ((HRESULT)0x8004060A)
#define MAPI_E_FOLDER_CYCLE     ((HRESULT)0x8004060B)

#define PT_UNSPECIFIED  0x0000
#define PT_STRING8      0x001E
#define PT_UNICODE      0x001F
#define PT_CLSID        0x0048
#define PT_BINARY       0x0102
#define MV_FLAG         0x1000
#define PT_MV_BINARY    (PT_BINARY | MV_FLAG)
#define PROP_TYPE(t)    ((t) & 0xFFFF)
#define PROP_ID(t)      ((t) >> 16)

#define PR_MESSAGE_CLASS        0x001A001E
#define PR_CLIENT_SUBMIT_TIME   0x00390040
#define PR_SENDER_NAME          0x0C1A001E
#define PR_SENDER_ADDRTYPE      0x0C1E001E
#define PR_SENDER_EMAIL_ADDRESS 0x0C1F001E
#define PR_RECIPIENT_TYPE       0x0C150003
#define PR_DISPLAY_BCC          0x0E02001E
#define PR_DISPLAY_CC           0x0E03001E
#define PR_DISPLAY_TO           0x0E04001E
#define PR_MESSAGE_DELIVERY_TIME 0x0E060040
#define PR_MESSAGE_FLAGS        0x0E070003
#define PR_MESSAGE_SIZE         0x0E080003
#define PR_PARENT_ENTRYID       0x0E090102
#define PR_SENTMAIL_ENTRYID     0x0E0A0102
#define PR_BODY                 0x1000001E
#define PR_HTML                 0x10130102
#define PR_SUBJECT              0x0037001E
#define PR_STORE_ENTRYID        0x0FFB0102
#define PR_OBJECT_TYPE          0x0FFE0003
#define PR_ENTRYID              0x0FFF0102
#define PR_DISPLAY_NAME         0x3001001E
#define PR_ADDRTYPE             0x3002001E
#define PR_EMAIL_ADDRESS        0x3003001E
#define PR_CREATION_TIME        0x30070040
#define PR_LAST_MODIFICATION_TIME 0x30080040
#define PR_DEFAULT_STORE        0x3400000B
#define PR_MDB_PROVIDER         0x34140102
#define PR_CONTENT_COUNT        0x36020003
#define PR_CONTENT_UNREAD       0x36030003
#define PR_SUBFOLDERS           0x360A000B
#define PR_CONTAINER_CLASS      0x3613001E
#define PR_DISPLAY_TYPE         0x39000003
#define PR_FOLDER_CHILD_COUNT   0x66380003
#define PR_HASATTACH            0x0E1B000B
#define PR_ATTACH_SIZE          0x0E200003
#define PR_ATTACH_NUM           0x0E210003
#define PR_ATTACH_DATA_BIN      0x37010102
#define PR_ATTACH_FILENAME      0x3704001E
#define PR_ATTACH_METHOD        0x37050003
#define PR_ATTACH_LONG_FILENAME 0x3707001E
#define PR_ATTACH_PATHNAME      0x3708001E
#define PR_RENDERING_POSITION   0x370B0003
#define PR_ACCOUNT              0x3A00001E
#define PR_SMTP_ADDRESS         0x39FE001E

#define MSGFLAG_READ    0x0001
#define MSGFLAG_SUBMIT  0x0004
#define MSGFLAG_UNSENT  0x0008

#define MAPI_TO  1
#define MAPI_CC  2
#define MAPI_BCC 3

enum { O_STORE = 1, O_FOLDER = 3, O_ABCONT = 4, O_MESSAGE = 5, O_MAILUSER = 6, O_ATTACH = 7, O_DISTLIST = 8 };   /* MAPI object types */
enum { H_SESSION = 1, H_OBJ, H_TABLE, H_RLIST, H_RECIP };
enum { T_STORES = 1, T_FOLDERS, T_ITEMS, T_ATTACHS, T_ABLISTS, T_ABENTRIES };
enum { RES_AND, RES_OR, RES_NOT, RES_CONTENT, RES_PROPERTY, RES_COMPAREPROPS, RES_BITMASK, RES_SIZE, RES_EXIST };
#define RES_RECORD 24   /* DotMAPI's restriction record: type, two 32-bit fields, an unaligned pointer at 12 */

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

/* A stored value: scalars keep the 8 bytes of the value union; strings their bytes with the
 * terminator; binaries and fixed-size multi-values their bytes; multi-valued strings their
 * strings one after another, n of them. */
typedef struct { uint32_t tag, cb, n; unsigned char *data; } Prop;
typedef struct { Prop *v; int n, cap; } PropList;

typedef struct Obj Obj;
typedef struct { Obj **v; int n, cap; } ObjList;
typedef struct { PropList *v; int n, cap; } RowList;
typedef struct Profile Profile;

struct Obj {
	int type, deleted;
	uint32_t no;            /* entry id number */
	PropList props;
	Obj *parent, *store;    /* parent folder (none for the root), message of an attachment, container of an entry */
	ObjList folders, msgs;  /* an address book container: its containers and its entries */
	ObjList attachs;
	RowList recips;
	Obj *root, *inbox, *outbox, *sent, *deleted_items, *contacts;  /* store only */
	Obj *ab_root, *gal, *pab, *user;                              /* store only: its address book */
	Obj *ab;                /* a contact's or distribution list's address book entry */
	Profile *profile;
};

typedef struct Res Res;
struct Res { uint32_t type, op, tag, tag2; Prop val; int nsub; Res *sub; };

struct Profile { char *name, *user, *email; Obj *store; Profile *next; };

typedef struct {
	uint32_t magic;
	int kind, closed;
	Profile *profile;       /* session, table of stores */
	Obj *obj;               /* object, or the container of a table */
	int tkind, cursor;
	Res *res;               /* table: its restriction, or none */
	RowList rows;           /* recipient list */
	PropList row;           /* recipient */
	void *last;             /* recipient: the last value handed out */
} Handle;

#define MAGIC 0x464D4150

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static void unlock_mu(int *unused) { (void)unused; pthread_mutex_unlock(&mu); }
#define LOCKED int lock_ __attribute__((cleanup(unlock_mu), unused)) = pthread_mutex_lock(&mu)

static int init_count;
static Profile *profiles;
static Obj **objs;
static int nobjs, capobjs;
static unsigned spool_seq;

static const uint8_t store_uid[16] = { 'F','l','a','t','M','A','P','I','-','s','t','o','r','e','0','1' };
static const uint8_t one_off_uid[16] = { 0x81,0x2B,0x1F,0xA4,0xBE,0xA3,0x10,0x19,0x9D,0x6E,0x00,0xDD,0x01,0x0F,0x54,0x02 };

/* ---------------------------------------------------------------- helpers */

static void *grow(void *v, int *cap, int need, size_t size)
{
	if (need <= *cap) return v;
	*cap = need < 8 ? 8 : need * 2;
	return realloc(v, (size_t)*cap * size);
}

static void put_ptr(unsigned char *at, const void *p) { memcpy(at, &p, sizeof p); }
static void *get_ptr(const unsigned char *at) { void *p; memcpy(&p, at, sizeof p); return p; }
static void put_u32(unsigned char *at, uint32_t v) { memcpy(at, &v, 4); }
static uint32_t get_u32(const unsigned char *at) { uint32_t v; memcpy(&v, at, 4); return v; }

static size_t u16len(const uint16_t *s) { size_t n = 0; while (s[n]) n++; return n; }

static uint16_t *utf8_to_utf16(const char *s, uint32_t *cb)
{
	size_t len = strlen(s), n = 0;
	uint16_t *out = malloc((len + 1) * 2 * sizeof *out);
	const unsigned char *p = (const unsigned char *)s;
	while (*p) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more) c &= 0x3F >> more;
		while (more-- && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
		if (c >= 0x10000) {
			c -= 0x10000;
			out[n++] = (uint16_t)(0xD800 | (c >> 10));
			out[n++] = (uint16_t)(0xDC00 | (c & 0x3FF));
		} else out[n++] = (uint16_t)c;
	}
	out[n++] = 0;
	*cb = (uint32_t)(n * 2);
	return out;
}

static char *utf16_to_utf8(const uint16_t *s, uint32_t *cb)
{
	size_t len = u16len(s), n = 0;
	unsigned char *out = malloc(len * 3 + 1);
	for (size_t i = 0; i < len; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) out[n++] = (unsigned char)c;
		else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) {
			out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F);
		} else {
			out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F);
			out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F);
		}
	}
	out[n++] = 0;
	*cb = (uint32_t)n;
	return (char *)out;
}

static int64_t now_filetime(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_REALTIME, &ts);
	return ((int64_t)ts.tv_sec + 11644473600LL) * 10000000LL + ts.tv_nsec / 100;
}

/* Size of a fixed-size value or element, 0 for strings, -1 for the rest. */
static int elem_size(uint32_t type)
{
	switch (type & ~MV_FLAG) {
	case 0x0002: case 0x000B: return 2;             /* PT_SHORT, PT_BOOLEAN */
	case 0x0001: case 0x0003: case 0x0004:          /* PT_NULL, PT_LONG, PT_R4 */
	case 0x000A: return 4;                          /* PT_ERROR */
	case 0x0005: case 0x0006: case 0x0007:          /* PT_DOUBLE, PT_CURRENCY, PT_APPTIME */
	case 0x0014: case 0x0040: return 8;             /* PT_I8, PT_SYSTIME */
	case PT_CLSID: return 16;
	case PT_STRING8: case PT_UNICODE: return 0;
	}
	return -1;
}

/* ---------------------------------------------------------------- property lists */

static void prop_free(Prop *p) { free(p->data); p->data = NULL; }

static Prop prop_copy(const Prop *p)
{
	Prop c = *p;
	c.data = malloc(p->cb ? p->cb : 1);
	memcpy(c.data, p->data, p->cb);
	return c;
}

static int pl_find(const PropList *pl, uint32_t id)
{
	for (int i = 0; i < pl->n; i++)
		if (PROP_ID(pl->v[i].tag) == id) return i;
	return -1;
}

/* Takes over p's data; a property of the same id, whatever its type, is replaced. */
static void pl_put(PropList *pl, Prop p)
{
	int i = pl_find(pl, PROP_ID(p.tag));
	if (i >= 0) { prop_free(&pl->v[i]); pl->v[i] = p; return; }
	pl->v = grow(pl->v, &pl->cap, pl->n + 1, sizeof *pl->v);
	pl->v[pl->n++] = p;
}

static void pl_del(PropList *pl, uint32_t id)
{
	int i = pl_find(pl, id);
	if (i < 0) return;
	prop_free(&pl->v[i]);
	pl->v[i] = pl->v[--pl->n];
}

static void pl_clear(PropList *pl)
{
	for (int i = 0; i < pl->n; i++) prop_free(&pl->v[i]);
	free(pl->v);
	memset(pl, 0, sizeof *pl);
}

static PropList pl_copy(const PropList *pl)
{
	PropList c = { 0 };
	for (int i = 0; i < pl->n; i++) pl_put(&c, prop_copy(&pl->v[i]));
	return c;
}

static Prop mk_prop(uint32_t tag, const void *data, uint32_t cb)
{
	Prop p = { tag, cb, 0, malloc(cb ? cb : 1) };
	memcpy(p.data, data, cb);
	return p;
}

static void set_str(PropList *pl, uint32_t tag, const char *s) { pl_put(pl, mk_prop(tag, s, (uint32_t)strlen(s) + 1)); }
static void set_bin(PropList *pl, uint32_t tag, const void *b, uint32_t cb) { pl_put(pl, mk_prop(tag, b, cb)); }
static void set_i64(PropList *pl, uint32_t tag, int64_t v) { pl_put(pl, mk_prop(tag, &v, 8)); }

static const Prop *pl_get(const PropList *pl, uint32_t id)
{
	int i = pl_find(pl, id);
	return i < 0 ? NULL : &pl->v[i];
}

/* A string property as UTF-8 (malloc'd), or NULL. */
static char *pl_str(const PropList *pl, uint32_t id)
{
	const Prop *p = pl_get(pl, id);
	uint32_t cb;
	if (!p) return NULL;
	if (PROP_TYPE(p->tag) == PT_STRING8) return strdup((const char *)p->data);
	if (PROP_TYPE(p->tag) == PT_UNICODE) return utf16_to_utf8((const uint16_t *)p->data, &cb);
	return NULL;
}

static int32_t pl_long(const PropList *pl, uint32_t id)
{
	const Prop *p = pl_get(pl, id);
	int32_t v = 0;
	if (p && p->cb >= 4) memcpy(&v, p->data, 4);
	return v;
}

/* Reads a value in DotMAPI's layout into a stored property. */
static HRESULT prop_from_native(const unsigned char *v, Prop *out)
{
	uint32_t tag = get_u32(v), type = PROP_TYPE(tag);
	int el = elem_size(type);
	const unsigned char *src;
	Prop p = { tag, 0, 0, NULL };

	if (!(type & MV_FLAG)) {
		if (type == PT_STRING8) { src = get_ptr(v + 8); p.cb = (uint32_t)strlen((const char *)src) + 1; }
		else if (type == PT_UNICODE) { src = get_ptr(v + 8); p.cb = (uint32_t)(u16len((const uint16_t *)src) + 1) * 2; }
		else if (type == PT_CLSID) { src = get_ptr(v + 8); p.cb = 16; }
		else if (type == PT_BINARY) { p.cb = get_u32(v + 8); src = get_ptr(v + 12); }
		else if (el > 0) { src = v + 8; p.cb = 8; }
		else return MAPI_E_NO_SUPPORT;
		*out = mk_prop(tag, src, p.cb);
		return S_OK;
	}
	p.n = get_u32(v + 8);
	src = get_ptr(v + 12);
	if (type == PT_MV_BINARY) {
		/* stored as a 32-bit count and the bytes, for each value */
		for (uint32_t i = 0; i < p.n; i++) {
			const unsigned char *r = src + i * (4 + sizeof(void *));
			uint32_t cb = get_u32(r);
			p.data = realloc(p.data, p.cb + 4 + cb);
			put_u32(p.data + p.cb, cb);
			memcpy(p.data + p.cb + 4, get_ptr(r + 4), cb);
			p.cb += 4 + cb;
		}
		if (!p.data) p.data = malloc(1);
		*out = p;
		return S_OK;
	}
	if (el < 0) return MAPI_E_NO_SUPPORT;
	if (el > 0) {
		*out = mk_prop(tag, src, p.n * (uint32_t)el);
		out->n = p.n;
		return S_OK;
	}
	/* multi-valued strings: an array of pointers */
	for (uint32_t i = 0; i < p.n; i++) {
		const unsigned char *s = get_ptr(src + i * sizeof(void *));
		uint32_t cb = type == (PT_STRING8 | MV_FLAG) ? (uint32_t)strlen((const char *)s) + 1
			: (uint32_t)(u16len((const uint16_t *)s) + 1) * 2;
		p.data = realloc(p.data, p.cb + cb);
		memcpy(p.data + p.cb, s, cb);
		p.cb += cb;
	}
	if (!p.data) p.data = malloc(1);
	*out = p;
	return S_OK;
}

/* Builds one malloc'd block in DotMAPI's layout for the stored value p, under the requested tag
 * (a string comes in either string type; PT_UNSPECIFIED takes the stored type). NULL when the
 * types do not match. */
static void *prop_to_native(uint32_t tag, const Prop *p)
{
	uint32_t want = PROP_TYPE(tag), have = PROP_TYPE(p->tag), cb = p->cb;
	const unsigned char *data = p->data;
	unsigned char *conv = NULL, *b;

	if (want == PT_UNSPECIFIED) { want = have; tag |= have; }
	if (want != have) {
		if (want == PT_STRING8 && have == PT_UNICODE) conv = (unsigned char *)utf16_to_utf8((const uint16_t *)data, &cb);
		else if (want == PT_UNICODE && have == PT_STRING8) conv = (unsigned char *)utf8_to_utf16((const char *)data, &cb);
		else return NULL;
		data = conv;
	}
	if (!(want & MV_FLAG)) {
		int indirect = want == PT_STRING8 || want == PT_UNICODE || want == PT_CLSID || want == PT_BINARY;
		b = calloc(1, 24 + (indirect ? cb : 0));
		put_u32(b, tag);
		if (!indirect) memcpy(b + 8, data, cb < 8 ? cb : 8);
		else {
			memcpy(b + 24, data, cb);
			if (want == PT_BINARY) { put_u32(b + 8, cb); put_ptr(b + 12, b + 24); }
			else put_ptr(b + 8, b + 24);
		}
	} else if (want == PT_MV_BINARY) {
		size_t recs = p->n * (4 + sizeof(void *));
		unsigned char *r, *d;
		b = calloc(1, 24 + recs + cb);
		put_u32(b, tag);
		put_u32(b + 8, p->n);
		put_ptr(b + 12, b + 24);
		memcpy(b + 24 + recs, data, cb);
		r = b + 24;
		d = b + 24 + recs;
		for (uint32_t i = 0; i < p->n; i++, r += 4 + sizeof(void *)) {
			uint32_t n = get_u32(d);
			put_u32(r, n);
			put_ptr(r + 4, d + 4);
			d += 4 + n;
		}
	} else if (elem_size(want) > 0) {
		b = calloc(1, 24 + cb);
		put_u32(b, tag);
		put_u32(b + 8, p->n);
		put_ptr(b + 12, b + 24);
		memcpy(b + 24, data, cb);
	} else {
		size_t ptrs = p->n * sizeof(void *);
		unsigned char *s;
		b = calloc(1, 24 + ptrs + cb);
		put_u32(b, tag);
		put_u32(b + 8, p->n);
		put_ptr(b + 12, b + 24);
		memcpy(b + 24 + ptrs, data, cb);
		s = b + 24 + ptrs;
		for (uint32_t i = 0; i < p->n; i++) {
			put_ptr(b + 24 + i * sizeof(void *), s);
			s += want == (PT_STRING8 | MV_FLAG) ? strlen((char *)s) + 1 : (u16len((uint16_t *)s) + 1) * 2;
		}
	}
	free(conv);
	return b;
}

/* ---------------------------------------------------------------- objects */

static Obj *obj_new(int type, Obj *store)
{
	Obj *o = calloc(1, sizeof *o);
	o->type = type;
	o->store = store ? store : o;
	objs = grow(objs, &capobjs, nobjs + 1, sizeof *objs);
	objs[nobjs++] = o;
	o->no = (uint32_t)nobjs;
	return o;
}

static void list_add(ObjList *l, Obj *o)
{
	l->v = grow(l->v, &l->cap, l->n + 1, sizeof *l->v);
	l->v[l->n++] = o;
}

static void list_remove(ObjList *l, Obj *o)
{
	for (int i = 0; i < l->n; i++)
		if (l->v[i] == o) { memmove(l->v + i, l->v + i + 1, (size_t)(l->n - i - 1) * sizeof *l->v); l->n--; return; }
}

static void entry_id(const Obj *o, uint8_t id[24])
{
	memset(id, 0, 4);
	memcpy(id + 4, store_uid, 16);
	memcpy(id + 20, &o->no, 4);
}

/* The live object an entry id names, of one of the given types (a mask of 1 << type) and in the
 * given store. */
static Obj *obj_from_id(const uint8_t *id, int len, int types, Obj *store, HRESULT *hr)
{
	uint32_t no;
	Obj *o;
	*hr = MAPI_E_INVALID_ENTRYID;
	if (!id || len != 24 || memcmp(id + 4, store_uid, 16)) return NULL;
	memcpy(&no, id + 20, 4);
	*hr = MAPI_E_NOT_FOUND;
	if (no == 0 || no > (uint32_t)nobjs) return NULL;
	o = objs[no - 1];
	if (!(types >> o->type & 1) || o->deleted || o->store != store) return NULL;
	*hr = S_OK;
	return o;
}

static Obj *folder_new(Obj *store, Obj *parent, const char *name, const char *cls)
{
	Obj *f = obj_new(O_FOLDER, store);
	f->parent = parent;
	if (parent) list_add(&parent->folders, f);
	set_str(&f->props, PR_DISPLAY_NAME, name);
	if (cls) set_str(&f->props, PR_CONTAINER_CLASS, cls);
	return f;
}

/* The store's address book: a root container with the Global Address List, holding the profile's
 * user, and Contacts, whose entries ab_sync takes from the Contacts folder. */
static void ab_new(Obj *s, Profile *pr)
{
	const char *account = getenv("USER");
	int32_t zero = 0;
	s->ab_root = obj_new(O_ABCONT, s);
	set_str(&s->ab_root->props, PR_DISPLAY_NAME, "");
	s->gal = obj_new(O_ABCONT, s);
	s->pab = obj_new(O_ABCONT, s);
	s->gal->parent = s->pab->parent = s->ab_root;
	list_add(&s->ab_root->folders, s->gal);
	list_add(&s->ab_root->folders, s->pab);
	set_str(&s->gal->props, PR_DISPLAY_NAME, "Global Address List");
	set_str(&s->pab->props, PR_DISPLAY_NAME, "Contacts");
	s->user = obj_new(O_MAILUSER, s);
	s->user->parent = s->gal;
	list_add(&s->gal->msgs, s->user);
	set_str(&s->user->props, PR_DISPLAY_NAME, pr->user);
	set_str(&s->user->props, PR_ADDRTYPE, "SMTP");
	set_str(&s->user->props, PR_EMAIL_ADDRESS, pr->email);
	set_str(&s->user->props, PR_SMTP_ADDRESS, pr->email);
	set_str(&s->user->props, PR_ACCOUNT, account ? account : "user");
	set_bin(&s->user->props, PR_DISPLAY_TYPE, &zero, 4);
}

static Obj *store_new(Profile *pr)
{
	Obj *s = obj_new(O_STORE, NULL);
	int16_t yes = 1;
	s->profile = pr;
	set_str(&s->props, PR_DISPLAY_NAME, "Personal Folders");
	set_bin(&s->props, PR_DEFAULT_STORE, &yes, 2);
	set_bin(&s->props, PR_MDB_PROVIDER, store_uid, 16);
	s->root = folder_new(s, NULL, "Top of Personal Folders", NULL);
	s->inbox = folder_new(s, s->root, "Inbox", "IPF.Note");
	s->outbox = folder_new(s, s->root, "Outbox", "IPF.Note");
	s->sent = folder_new(s, s->root, "Sent Items", "IPF.Note");
	s->deleted_items = folder_new(s, s->root, "Deleted Items", "IPF.Note");
	folder_new(s, s->root, "Drafts", "IPF.Note");
	folder_new(s, s->root, "Calendar", "IPF.Appointment");
	s->contacts = folder_new(s, s->root, "Contacts", "IPF.Contact");
	folder_new(s, s->root, "Journal", "IPF.Journal");
	folder_new(s, s->root, "Notes", "IPF.StickyNote");
	folder_new(s, s->root, "Tasks", "IPF.Task");
	ab_new(s, pr);
	return s;
}

static void mark_deleted(Obj *o)
{
	o->deleted = 1;
	for (int i = 0; i < o->folders.n; i++) mark_deleted(o->folders.v[i]);
	for (int i = 0; i < o->msgs.n; i++) o->msgs.v[i]->deleted = 1;
}

static Obj *attach_copy(const Obj *a, Obj *m)
{
	Obj *c = obj_new(O_ATTACH, m->store);
	c->props = pl_copy(&a->props);
	c->parent = m;
	list_add(&m->attachs, c);
	return c;
}

static Obj *msg_copy(const Obj *m, Obj *dest)
{
	Obj *c = obj_new(O_MESSAGE, dest->store);
	c->props = pl_copy(&m->props);
	for (int i = 0; i < m->attachs.n; i++) attach_copy(m->attachs.v[i], c);
	for (int i = 0; i < m->recips.n; i++) {
		c->recips.v = grow(c->recips.v, &c->recips.cap, c->recips.n + 1, sizeof *c->recips.v);
		c->recips.v[c->recips.n++] = pl_copy(&m->recips.v[i]);
	}
	c->parent = dest;
	list_add(&dest->msgs, c);
	return c;
}

static void folder_copy(const Obj *f, Obj *dest)
{
	Obj *c = obj_new(O_FOLDER, dest->store);
	c->props = pl_copy(&f->props);
	c->parent = dest;
	list_add(&dest->folders, c);
	for (int i = 0; i < f->msgs.n; i++) msg_copy(f->msgs.v[i], c);
	for (int i = 0; i < f->folders.n; i++) folder_copy(f->folders.v[i], c);
}

/* A subfolder of parent named like name (case-insensitive), other than except. */
static Obj *child_named(const Obj *parent, const char *name, const Obj *except)
{
	for (int i = 0; i < parent->folders.n; i++) {
		Obj *f = parent->folders.v[i];
		char *n = pl_str(&f->props, PROP_ID(PR_DISPLAY_NAME));
		int same = n && strcasecmp(n, name) == 0;
		free(n);
		if (same && f != except) return f;
	}
	return NULL;
}

/* PR_DISPLAY_TO, _CC or _BCC (by id): the display names of the message's recipients of that type,
 * joined by "; ". */
static Prop display_names(const Obj *m, uint32_t id)
{
	int type = id == PROP_ID(PR_DISPLAY_TO) ? MAPI_TO : id == PROP_ID(PR_DISPLAY_CC) ? MAPI_CC : MAPI_BCC;
	char *s = calloc(1, 1), *name;
	size_t n = 0;
	for (int i = 0; i < m->recips.n; i++) {
		if (pl_long(&m->recips.v[i], PROP_ID(PR_RECIPIENT_TYPE)) != type) continue;
		if (!(name = pl_str(&m->recips.v[i], PROP_ID(PR_DISPLAY_NAME)))) continue;
		s = realloc(s, n + strlen(name) + 3);
		n += (size_t)sprintf(s + n, "%s%s", n ? "; " : "", name);
		free(name);
	}
	return (Prop){ id << 16 | PT_STRING8, (uint32_t)n + 1, 0, (unsigned char *)s };
}

/* Properties the store works out itself; their data is malloc'd into out. */
static int computed(const Obj *o, uint32_t id, Prop *out)
{
	uint8_t eid[24];
	int32_t v;
	int16_t b;
	switch (id) {
	case PROP_ID(PR_ENTRYID): entry_id(o, eid); *out = mk_prop(PR_ENTRYID, eid, 24); return 1;
	case PROP_ID(PR_STORE_ENTRYID):
		if (o->type == O_ABCONT || o->type == O_MAILUSER || o->type == O_DISTLIST) return 0;  /* not in the store */
		entry_id(o->store, eid); *out = mk_prop(PR_STORE_ENTRYID, eid, 24); return 1;
	case PROP_ID(PR_OBJECT_TYPE): v = o->type; *out = mk_prop(PR_OBJECT_TYPE, &v, 4); return 1;
	case PROP_ID(PR_PARENT_ENTRYID):
		if (!o->parent) return 0;
		entry_id(o->parent, eid); *out = mk_prop(PR_PARENT_ENTRYID, eid, 24); return 1;
	}
	if (o->type == O_FOLDER) {
		switch (id) {
		case PROP_ID(PR_CONTENT_COUNT): v = o->msgs.n; *out = mk_prop(PR_CONTENT_COUNT, &v, 4); return 1;
		case PROP_ID(PR_CONTENT_UNREAD):
			v = 0;
			for (int i = 0; i < o->msgs.n; i++)
				if (!(pl_long(&o->msgs.v[i]->props, PROP_ID(PR_MESSAGE_FLAGS)) & MSGFLAG_READ)) v++;
			*out = mk_prop(PR_CONTENT_UNREAD, &v, 4); return 1;
		case PROP_ID(PR_FOLDER_CHILD_COUNT): v = o->folders.n; *out = mk_prop(PR_FOLDER_CHILD_COUNT, &v, 4); return 1;
		case PROP_ID(PR_SUBFOLDERS): b = o->folders.n > 0; *out = mk_prop(PR_SUBFOLDERS, &b, 2); return 1;
		}
	}
	if ((o->type == O_MESSAGE && id == PROP_ID(PR_MESSAGE_SIZE)) || (o->type == O_ATTACH && id == PROP_ID(PR_ATTACH_SIZE))) {
		v = 0;
		for (int i = 0; i < o->props.n; i++) v += 24 + (int32_t)o->props.v[i].cb;
		*out = mk_prop(o->type == O_MESSAGE ? PR_MESSAGE_SIZE : PR_ATTACH_SIZE, &v, 4);
		return 1;
	}
	if (o->type == O_MESSAGE && id == PROP_ID(PR_HASATTACH)) {
		b = o->attachs.n > 0;
		*out = mk_prop(PR_HASATTACH, &b, 2);
		return 1;
	}
	/* only with recipients: items without them (journal, task) keep their own multi-valued names there */
	if (o->type == O_MESSAGE && o->recips.n > 0 && id >= PROP_ID(PR_DISPLAY_BCC) && id <= PROP_ID(PR_DISPLAY_TO)) {
		*out = display_names(o, id);
		return 1;
	}
	return 0;
}

/* ---------------------------------------------------------------- handles */

static Handle *handle_new(int kind)
{
	Handle *h = calloc(1, sizeof *h);
	h->magic = MAGIC;
	h->kind = kind;
	return h;
}

static Handle *obj_handle(Obj *o)
{
	Handle *h = handle_new(H_OBJ);
	h->obj = o;
	return h;
}

/* Handles are never freed, so closing one twice is harmless. */
static Handle *handle_of(void *p, int kind)
{
	Handle *h = p;
	if (!h || h->magic != MAGIC || h->kind != kind || h->closed) return NULL;
	return h;
}

/* The live object behind an object handle, of the given type (0 for any). */
static Obj *obj_of(void *p, int type, HRESULT *hr)
{
	Handle *h = handle_of(p, H_OBJ);
	*hr = MAPI_E_INVALID_OBJECT;
	if (!h || (type && h->obj->type != type)) return NULL;
	*hr = MAPI_E_OBJECT_DELETED;
	if (h->obj->deleted) return NULL;
	*hr = S_OK;
	return h->obj;
}

static HRESULT close_handle(void *p, int kind)
{
	Handle *h = p;
	if (!h || h->magic != MAGIC || h->kind != kind) return MAPI_E_INVALID_OBJECT;
	h->closed = 1;
	return S_OK;
}

static const ObjList *table_list(Handle *t)
{
	switch (t->tkind) {
	case T_FOLDERS: case T_ABLISTS: return &t->obj->folders;
	case T_ITEMS: case T_ABENTRIES: return &t->obj->msgs;
	}
	return &t->obj->attachs;
}

static int base_count(Handle *t)
{
	if (t->tkind == T_STORES) return 1;
	if (t->obj->deleted) return 0;
	return table_list(t)->n;
}

static Obj *base_row(Handle *t, int i)
{
	if (i < 0 || i >= base_count(t)) return NULL;
	if (t->tkind == T_STORES) return t->profile->store;
	return table_list(t)->v[i];
}

static int res_match(const Res *r, const Obj *o);

/* The rows of a table are the container's current ones that match its restriction. */
static int table_count(Handle *t)
{
	int n = 0, all = base_count(t);
	if (!t->res) return all;
	for (int i = 0; i < all; i++) n += res_match(t->res, base_row(t, i));
	return n;
}

static Obj *table_row(Handle *t, int i)
{
	int all = base_count(t);
	if (!t->res) return base_row(t, i);
	for (int j = 0; i >= 0 && j < all; j++)
		if (res_match(t->res, base_row(t, j)) && i-- == 0) return base_row(t, j);
	return NULL;
}

static HRESULT res_read(const unsigned char *r, Res *out);
static void res_free(Res *r);

static HRESULT table_new(int tkind, Obj *o, Profile *pr, const void *filter, void **out)
{
	Handle *t;
	Res *res = NULL;
	HRESULT hr;
	*out = NULL;
	if (filter) {
		res = calloc(1, sizeof *res);
		if ((hr = res_read(filter, res)) != S_OK) { res_free(res); free(res); return hr; }
	}
	t = handle_new(H_TABLE);
	t->tkind = tkind;
	t->obj = o;
	t->profile = pr;
	t->res = res;
	*out = t;
	return S_OK;
}

/* ---------------------------------------------------------------- restrictions */

#define FL_SUBSTRING    1
#define FL_PREFIX       2
#define FL_IGNORECASE   0x10000
#define FL_LOOSE        0x40000
enum { RELOP_LT, RELOP_LE, RELOP_GT, RELOP_GE, RELOP_EQ, RELOP_NE, RELOP_RE };

/* Copies a restriction tree in DotMAPI's layout, so the table keeps it after the caller frees its own. */
static HRESULT res_read(const unsigned char *r, Res *out)
{
	const unsigned char *subs;
	HRESULT hr;
	memset(out, 0, sizeof *out);
	if (!r) return E_INVALIDARG;
	out->type = get_u32(r);
	switch (out->type) {
	case RES_AND: case RES_OR: case RES_NOT:
		out->nsub = out->type == RES_NOT ? 1 : (int)get_u32(r + 4);
		subs = get_ptr(r + 8);
		out->sub = calloc((size_t)out->nsub + 1, sizeof *out->sub);
		for (int i = 0; i < out->nsub; i++)
			if ((hr = res_read(out->type == RES_NOT ? subs : subs + i * RES_RECORD, &out->sub[i])) != S_OK) return hr;
		return S_OK;
	case RES_CONTENT: case RES_PROPERTY:
		out->op = get_u32(r + 4);
		out->tag = get_u32(r + 8);
		if (!get_ptr(r + 12)) return E_INVALIDARG;
		return prop_from_native(get_ptr(r + 12), &out->val);
	case RES_COMPAREPROPS:
		out->op = get_u32(r + 4);
		out->tag = get_u32(r + 8);
		out->tag2 = get_u32(r + 12);
		return S_OK;
	case RES_EXIST:
		out->tag = get_u32(r + 8);
		return S_OK;
	}
	return MAPI_E_TOO_COMPLEX;
}

static void res_free(Res *r)
{
	for (int i = 0; r->sub && i < r->nsub; i++) res_free(&r->sub[i]);
	free(r->sub);
	prop_free(&r->val);
}

/* A row's property, computed or stored; tmp receives a computed one. */
static const Prop *row_prop(const Obj *o, uint32_t id, Prop *tmp)
{
	memset(tmp, 0, sizeof *tmp);
	if (computed(o, id, tmp)) return tmp;
	return pl_get(&o->props, id);
}

static int is_string(uint32_t type) { return type == PT_STRING8 || type == PT_UNICODE; }

/* The i-th value of a string or multi-valued string property as UTF-8 (malloc'd), or NULL. */
static char *str_at(const Prop *p, uint32_t i)
{
	uint32_t type = PROP_TYPE(p->tag) & ~MV_FLAG, cb;
	const unsigned char *s = p->data;
	if (!is_string(type) || (!(PROP_TYPE(p->tag) & MV_FLAG) && i > 0) || ((PROP_TYPE(p->tag) & MV_FLAG) && i >= p->n)) return NULL;
	while (i--) s += type == PT_STRING8 ? strlen((const char *)s) + 1 : (u16len((const uint16_t *)s) + 1) * 2;
	return type == PT_STRING8 ? strdup((const char *)s) : utf16_to_utf8((const uint16_t *)s, &cb);
}

static int text_match(const char *s, const char *pat, uint32_t fuzzy)
{
	int ic = (fuzzy & (FL_IGNORECASE | FL_LOOSE)) != 0;
	switch (fuzzy & 0xFFFF) {
	case FL_SUBSTRING: return (ic ? strcasestr(s, pat) : strstr(s, pat)) != NULL;
	case FL_PREFIX: return (ic ? strncasecmp(s, pat, strlen(pat)) : strncmp(s, pat, strlen(pat))) == 0;
	}
	return (ic ? strcasecmp(s, pat) : strcmp(s, pat)) == 0;
}

/* Orders two values of one type: <0, 0, >0, or 2 (with *ok = 0) when they do not compare. */
static int prop_cmp(const Prop *a, const Prop *b, int *ok)
{
	uint32_t ta = PROP_TYPE(a->tag), tb = PROP_TYPE(b->tag);
	int64_t ia = 0, ib = 0;
	double da, db;
	int c;
	*ok = 1;
	if (is_string(ta) && is_string(tb)) {
		char *sa = str_at(a, 0), *sb = str_at(b, 0);
		c = strcasecmp(sa, sb);
		free(sa); free(sb);
		return c;
	}
	if (ta != tb) { *ok = 0; return 2; }
	switch (ta) {
	case 0x0002: case 0x000B: ia = *(int16_t *)a->data; ib = *(int16_t *)b->data; if (ta == 0x000B) { ia = !!ia; ib = !!ib; } break;
	case 0x0003: case 0x000A: ia = *(int32_t *)a->data; ib = *(int32_t *)b->data; break;
	case 0x0006: case 0x0014: case 0x0040: memcpy(&ia, a->data, 8); memcpy(&ib, b->data, 8); break;  /* CY, I8, FILETIME */
	case 0x0004: da = *(float *)a->data; db = *(float *)b->data; return (da > db) - (da < db);
	case 0x0005: case 0x0007: memcpy(&da, a->data, 8); memcpy(&db, b->data, 8); return (da > db) - (da < db);
	case PT_BINARY: case PT_CLSID:
		c = memcmp(a->data, b->data, a->cb < b->cb ? a->cb : b->cb);
		return c ? c : (a->cb > b->cb) - (a->cb < b->cb);
	default: *ok = 0; return 2;
	}
	return (ia > ib) - (ia < ib);
}

static int relop_holds(uint32_t op, int c)
{
	switch (op) {
	case RELOP_LT: return c < 0;
	case RELOP_LE: return c <= 0;
	case RELOP_GT: return c > 0;
	case RELOP_GE: return c >= 0;
	case RELOP_EQ: return c == 0;
	case RELOP_NE: return c != 0;
	}
	return 0;
}

static int res_match(const Res *r, const Obj *o)
{
	Prop t1, t2;
	const Prop *p = NULL, *q;
	int m = 0, ok;
	switch (r->type) {
	case RES_AND:
		for (int i = 0; i < r->nsub; i++) if (!res_match(&r->sub[i], o)) return 0;
		return 1;
	case RES_OR:
		for (int i = 0; i < r->nsub; i++) if (res_match(&r->sub[i], o)) return 1;
		return 0;
	case RES_NOT:
		return !res_match(&r->sub[0], o);
	case RES_EXIST:
		m = row_prop(o, PROP_ID(r->tag), &t1) != NULL;
		prop_free(&t1);
		return m;
	}
	p = row_prop(o, PROP_ID(r->tag), &t1);
	if (p && r->type == RES_CONTENT) {
		char *pat = str_at(&r->val, 0), *s;
		if (pat) {
			for (uint32_t i = 0; !m && (s = str_at(p, i)); i++) { m = text_match(s, pat, r->op); free(s); }
		} else if (PROP_TYPE(p->tag) == PT_BINARY && PROP_TYPE(r->val.tag) == PT_BINARY) {
			m = (r->op & 0xFFFF) == FL_SUBSTRING ? memmem(p->data, p->cb, r->val.data, r->val.cb) != NULL
				: (r->op & 0xFFFF) == FL_PREFIX ? p->cb >= r->val.cb && !memcmp(p->data, r->val.data, r->val.cb)
				: p->cb == r->val.cb && !memcmp(p->data, r->val.data, p->cb);
		}
		free(pat);
	} else if (p && r->type == RES_PROPERTY && r->op == RELOP_RE) {
		char *pat = str_at(&r->val, 0), *s = str_at(p, 0);
		regex_t re;
		if (pat && s && regcomp(&re, pat, REG_EXTENDED | REG_NOSUB) == 0) { m = regexec(&re, s, 0, NULL, 0) == 0; regfree(&re); }
		free(pat); free(s);
	} else if (p && r->type == RES_PROPERTY) {
		int c = prop_cmp(p, &r->val, &ok);
		m = ok && relop_holds(r->op, c);
	} else if (p && r->type == RES_COMPAREPROPS && (q = row_prop(o, PROP_ID(r->tag2), &t2))) {
		int c = prop_cmp(p, q, &ok);
		m = ok && relop_holds(r->op, c);
		prop_free(&t2);
	}
	prop_free(&t1);
	return m;
}

/* ---------------------------------------------------------------- profiles */

static int profile_exists(const char *name)
{
	const char *home = getenv("HOME");
	char path[4096];
	struct stat st;
	size_t n;
	if (!home || !name || !*name || strchr(name, '/')) return 0;
	n = (size_t)snprintf(path, sizeof path, "%s/.mono/registry/CurrentUser/software/microsoft/windows nt/"
		"currentversion/windows messaging subsystem/profiles/", home);
	for (const char *c = name; *c && n + 1 < sizeof path; c++)
		path[n++] = (*c >= 'A' && *c <= 'Z') ? (char)(*c + 32) : *c;
	path[n] = 0;
	return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static Profile *profile_get(const char *name)
{
	Profile *pr;
	const char *user = getenv("USER");
	for (pr = profiles; pr; pr = pr->next)
		if (strcasecmp(pr->name, name) == 0) return pr;
	pr = calloc(1, sizeof *pr);
	pr->name = strdup(name);
	pr->user = strdup(name);
	pr->email = malloc(strlen(user ? user : "user") + 11);
	sprintf(pr->email, "%s@localhost", user ? user : "user");
	pr->store = store_new(pr);
	pr->next = profiles;
	profiles = pr;
	return pr;
}

/* ---------------------------------------------------------------- startup, memory, session */

int InitMAPI(int initMTA)
{
	LOCKED;
	(void)initMTA;
	init_count++;
	return S_OK;
}

int Terminate(void)
{
	LOCKED;
	if (init_count > 0) init_count--;
	return S_OK;
}

int FreePropertyValue(void *prop)
{
	free(prop);
	return S_OK;
}

int LogOn(void *hwnd, const char *profileName, const char *password, uint32_t flags, void **hSession)
{
	LOCKED;
	Handle *s;
	(void)hwnd; (void)password; (void)flags;
	*hSession = NULL;
	if (init_count == 0) return MAPI_E_NOT_INITIALIZED;
	if (!profile_exists(profileName)) return MAPI_E_LOGON_FAILED;
	s = handle_new(H_SESSION);
	s->profile = profile_get(profileName);
	*hSession = s;
	return S_OK;
}

int LogOff(void *hSession)
{
	LOCKED;
	return close_handle(hSession, H_SESSION);
}

int GetDefaultStore(void *hSession, void **hStore)
{
	LOCKED;
	Handle *s = handle_of(hSession, H_SESSION);
	*hStore = NULL;
	if (!s) return MAPI_E_INVALID_OBJECT;
	*hStore = obj_handle(s->profile->store);
	return S_OK;
}

int GetStores(void *hSession, void *hFilter, void **hStoreTable)
{
	LOCKED;
	Handle *s = handle_of(hSession, H_SESSION);
	*hStoreTable = NULL;
	if (!s) return MAPI_E_INVALID_OBJECT;
	return table_new(T_STORES, NULL, s->profile, hFilter, hStoreTable);
}

static int open_entry(void *hSession, const uint8_t *id, int len, int types, void **out)
{
	Handle *s = handle_of(hSession, H_SESSION);
	HRESULT hr;
	Obj *o;
	*out = NULL;
	if (!s) return MAPI_E_INVALID_OBJECT;
	o = obj_from_id(id, len, types, s->profile->store, &hr);
	if (o) *out = obj_handle(o);
	return hr;
}

int OpenStore(void *hSession, const uint8_t *id, int idLen, void **hStore)
{
	LOCKED;
	return open_entry(hSession, id, idLen, 1 << O_STORE, hStore);
}

/* The mail user of a one-off entry id as resolve_row builds it: after the flags, the one-off uid and
 * 4 zero bytes, the display name, address type and address, each ending in NUL. */
static Obj *one_off_user(const uint8_t *id, int len, Obj *store)
{
	const char *f[3], *at = (const char *)id + 24, *end = (const char *)id + len, *nul;
	int32_t zero = 0;
	Obj *u;
	for (int i = 0; i < 3; i++, at = nul + 1) {
		if (at >= end || !(nul = memchr(at, 0, (size_t)(end - at)))) return NULL;
		f[i] = at;
	}
	u = obj_new(O_MAILUSER, store);
	set_str(&u->props, PR_DISPLAY_NAME, f[0]);
	set_str(&u->props, PR_ADDRTYPE, f[1]);
	set_str(&u->props, PR_EMAIL_ADDRESS, f[2]);
	if (strcmp(f[1], "SMTP") == 0) set_str(&u->props, PR_SMTP_ADDRESS, f[2]);
	set_bin(&u->props, PR_DISPLAY_TYPE, &zero, 4);
	return u;
}

/* A message, or an address book entry: one of the address book's, or a one-off address. */
int OpenItem(void *hSession, const uint8_t *id, int idLen, void **hItem)
{
	LOCKED;
	Handle *s = handle_of(hSession, H_SESSION);
	Obj *u;
	if (s && idLen > 24 && !memcmp(id + 4, one_off_uid, 16)) {
		*hItem = (u = one_off_user(id, idLen, s->profile->store)) ? obj_handle(u) : NULL;
		return u ? S_OK : MAPI_E_INVALID_ENTRYID;
	}
	return open_entry(hSession, id, idLen, 1 << O_MESSAGE | 1 << O_MAILUSER | 1 << O_DISTLIST, hItem);
}

int OpenFolder(void *hSession, const uint8_t *id, int idLen, void **hFolder)
{
	LOCKED;
	return open_entry(hSession, id, idLen, 1 << O_FOLDER, hFolder);
}

/* The profile has its personal store only: no public folders store to open. */
int GetPublicFolderStore(void *hSession, void **hStore)
{
	LOCKED;
	*hStore = NULL;
	return handle_of(hSession, H_SESSION) ? MAPI_E_NOT_FOUND : MAPI_E_INVALID_OBJECT;
}

/* Every row of this store's tables has a good entry id, so there are none to skip. */
int SetSkipOverBadEntryIdRowsOption(void *hSession, int skip)
{
	LOCKED;
	(void)skip;
	return handle_of(hSession, H_SESSION) ? S_OK : MAPI_E_INVALID_OBJECT;
}

/* ---------------------------------------------------------------- tables */

int ResetTable(void *hTable)
{
	LOCKED;
	Handle *t = handle_of(hTable, H_TABLE);
	if (!t) return MAPI_E_INVALID_OBJECT;
	t->cursor = 0;
	return S_OK;
}

int GetNextItem(void *hTable, void **hItem)
{
	LOCKED;
	Handle *t = handle_of(hTable, H_TABLE);
	Obj *o;
	*hItem = NULL;
	if (!t) return MAPI_E_INVALID_OBJECT;
	o = table_row(t, t->cursor);
	if (!o) return MAPI_E_NOT_FOUND;
	t->cursor++;
	*hItem = obj_handle(o);
	return S_OK;
}

int GetItemByIndex(void *hTable, int index, void **hItem)
{
	LOCKED;
	Handle *t = handle_of(hTable, H_TABLE);
	Obj *o;
	*hItem = NULL;
	if (!t) return MAPI_E_INVALID_OBJECT;
	o = table_row(t, index);
	if (!o) return MAPI_E_NOT_FOUND;
	*hItem = obj_handle(o);
	return S_OK;
}

int GetItemCount(void *hTable, int *count)
{
	LOCKED;
	Handle *t = handle_of(hTable, H_TABLE);
	*count = 0;
	if (!t) return MAPI_E_INVALID_OBJECT;
	*count = table_count(t);
	return S_OK;
}

int CloseTable(void *hTable)
{
	LOCKED;
	return close_handle(hTable, H_TABLE);
}

/* ---------------------------------------------------------------- store */

static int store_folder(void *hStore, int which, void **hFolder)
{
	HRESULT hr;
	Obj *s = obj_of(hStore, O_STORE, &hr), *f;
	*hFolder = NULL;
	if (!s) return hr;
	f = which == 0 ? s->root : which == 1 ? s->inbox : which == 2 ? s->outbox : which == 3 ? s->sent : s->deleted_items;
	if (f->deleted) return MAPI_E_NOT_FOUND;
	*hFolder = obj_handle(f);
	return S_OK;
}

int GetRootFolder(void *hStore, void **hFolder) { LOCKED; return store_folder(hStore, 0, hFolder); }
int GetInboxFolder(void *hStore, void **hFolder) { LOCKED; return store_folder(hStore, 1, hFolder); }
int GetOutboxFolder(void *hStore, void **hFolder) { LOCKED; return store_folder(hStore, 2, hFolder); }
int GetSentFolder(void *hStore, void **hFolder) { LOCKED; return store_folder(hStore, 3, hFolder); }
int GetDeletedFolder(void *hStore, void **hFolder) { LOCKED; return store_folder(hStore, 4, hFolder); }

/* ---------------------------------------------------------------- named properties */

typedef struct { GUID guid; int byName; uint32_t lid; uint16_t *name; } NamedProp;
static NamedProp *named;
static int nnamed, capnamed;

/* Named properties get ids from 0x8000 up, the same in every store and session of the process. */
static int named_id(GUID guid, int byName, uint32_t lid, const uint16_t *name, int create, uint32_t *propId)
{
	*propId = 0;
	for (int i = 0; i < nnamed; i++) {
		NamedProp *np = &named[i];
		if (memcmp(&np->guid, &guid, sizeof guid) || np->byName != byName) continue;
		if (byName ? u16len(np->name) == u16len(name) && !memcmp(np->name, name, u16len(name) * 2) : np->lid == lid) {
			*propId = (uint32_t)(0x8000 + i) << 16;
			return S_OK;
		}
	}
	if (!create) return MAPI_E_NOT_FOUND;
	if (nnamed >= 0x7FFF) return MAPI_E_NO_SUPPORT;
	named = grow(named, &capnamed, nnamed + 1, sizeof *named);
	named[nnamed].guid = guid;
	named[nnamed].byName = byName;
	named[nnamed].lid = lid;
	named[nnamed].name = NULL;
	if (byName) {
		size_t cb = (u16len(name) + 1) * 2;
		named[nnamed].name = malloc(cb);
		memcpy(named[nnamed].name, name, cb);
	}
	*propId = (uint32_t)(0x8000 + nnamed++) << 16;
	return S_OK;
}

int GetPropIdFromName(void *hSession, GUID guid, const uint16_t *name, int createIfNeeded, uint32_t *propId)
{
	LOCKED;
	(void)hSession;
	*propId = 0;
	if (!name) return E_INVALIDARG;
	return named_id(guid, 1, 0, name, createIfNeeded, propId);
}

int GetPropIdFromBaseId(void *hStore, GUID guid, uint32_t baseId, int createIfNeeded, uint32_t *propId)
{
	LOCKED;
	(void)hStore;
	return named_id(guid, 0, baseId, NULL, createIfNeeded, propId);
}

/* ---------------------------------------------------------------- property bags */

static HRESULT value_of(const Obj *o, const PropList *pl, uint32_t tag, void **out)
{
	Prop tmp = { 0 };
	const Prop *p = NULL;
	*out = NULL;
	if (o && computed(o, PROP_ID(tag), &tmp)) p = &tmp;
	else p = pl_get(pl, PROP_ID(tag));
	if (!p) return MAPI_E_NOT_FOUND;
	*out = prop_to_native(tag, p);
	prop_free(&tmp);
	return *out ? S_OK : MAPI_E_NOT_FOUND;
}

static const uint32_t computed_tags[] = { PR_ENTRYID, PR_STORE_ENTRYID, PR_OBJECT_TYPE, PR_PARENT_ENTRYID,
	PR_CONTENT_COUNT, PR_CONTENT_UNREAD, PR_FOLDER_CHILD_COUNT, PR_SUBFOLDERS, PR_MESSAGE_SIZE, PR_HASATTACH, PR_ATTACH_SIZE,
	PR_DISPLAY_TO, PR_DISPLAY_CC, PR_DISPLAY_BCC };

/* A 32-bit count followed by the tags, computed ones first. */
static void *tag_list(const Obj *o, const PropList *pl)
{
	size_t nc = sizeof computed_tags / sizeof *computed_tags;
	uint32_t *l = malloc(4 * (1 + nc + (size_t)pl->n)), n = 0;
	Prop tmp;
	for (size_t i = 0; o && i < nc; i++)
		if (computed(o, PROP_ID(computed_tags[i]), &tmp)) { l[1 + n++] = tmp.tag; prop_free(&tmp); }
	for (int i = 0; i < pl->n; i++) l[1 + n++] = pl->v[i].tag;
	l[0] = n;
	return l;
}

int GetPropIdList(void *hItem, void **listPtr)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	*listPtr = NULL;
	if (!o) return hr;
	*listPtr = tag_list(o, &o->props);
	return S_OK;
}

int FreePropIdList(void *listPtr)
{
	free(listPtr);
	return S_OK;
}

int GetProperty(void *hItem, uint32_t propId, void **propPtr, int *freeProp)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	*propPtr = NULL;
	*freeProp = 0;
	if (!o) return hr;
	hr = value_of(o, &o->props, propId, propPtr);
	*freeProp = hr == S_OK;
	return hr;
}

int SetProperty(void *hItem, const unsigned char *propPtr)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	Prop p, tmp;
	if (!o) return hr;
	if (!propPtr) return E_INVALIDARG;
	if (computed(o, PROP_ID(get_u32(propPtr)), &tmp)) { prop_free(&tmp); return MAPI_E_COMPUTED; }
	hr = prop_from_native(propPtr, &p);
	if (hr == S_OK) pl_put(&o->props, p);
	return hr;
}

int DeleteProperty(void *hItem, uint32_t propId)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	if (!o) return hr;
	pl_del(&o->props, PROP_ID(propId));
	return S_OK;
}

int SaveChanges(void *hItem)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	if (!o) return hr;
	if (o->type == O_MESSAGE) set_i64(&o->props, PR_LAST_MODIFICATION_TIME, now_filetime());
	return S_OK;
}

int ClosePropBag(void *hItem)
{
	LOCKED;
	return close_handle(hItem, H_OBJ);
}

/* ---------------------------------------------------------------- folders */

int AddFolder(void *hFolder, const char *name, void **hSubfolder)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr);
	*hSubfolder = NULL;
	if (!f) return hr;
	if (!name || !*name) return E_INVALIDARG;
	if (child_named(f, name, NULL)) return MAPI_E_COLLISION;
	*hSubfolder = obj_handle(folder_new(f->store, f, name, NULL));
	return S_OK;
}

int AddItem(void *hFolder, int msgFlags, int setMsgFlags, void **hItem)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr), *m;
	int64_t now = now_filetime();
	*hItem = NULL;
	if (!f) return hr;
	m = obj_new(O_MESSAGE, f->store);
	m->parent = f;
	/* a message the user composes is read and not yet sent */
	set_i64(&m->props, PR_MESSAGE_FLAGS, setMsgFlags ? msgFlags : MSGFLAG_READ | MSGFLAG_UNSENT);
	set_i64(&m->props, PR_CREATION_TIME, now);
	set_i64(&m->props, PR_LAST_MODIFICATION_TIME, now);
	list_add(&f->msgs, m);
	*hItem = obj_handle(m);
	return S_OK;
}

int DeleteFolder(void *hFolder, int deleteContents)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr);
	if (!f) return hr;
	if (!f->parent) return MAPI_E_NO_ACCESS;
	if (!deleteContents && f->folders.n) return MAPI_E_HAS_FOLDERS;
	if (!deleteContents && f->msgs.n) return MAPI_E_HAS_MESSAGES;
	list_remove(&f->parent->folders, f);
	mark_deleted(f);
	return S_OK;
}

int GetItems(void *hFolder, void *hFilter, int colCount, const uint32_t *colIds, void **hItemTable)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr);
	(void)colCount; (void)colIds;
	*hItemTable = NULL;
	if (!f) return hr;
	return table_new(T_ITEMS, f, NULL, hFilter, hItemTable);
}

int GetFolders(void *hFolder, void *hFilter, void **hItemTable)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr);
	*hItemTable = NULL;
	if (!f) return hr;
	return table_new(T_FOLDERS, f, NULL, hFilter, hItemTable);
}

static int parent_of(void *h, int type, void **hParent)
{
	HRESULT hr;
	Obj *o = obj_of(h, type, &hr);
	*hParent = NULL;
	if (!o) return hr;
	if (!o->parent) return MAPI_E_NOT_FOUND;
	*hParent = obj_handle(o->parent);
	return S_OK;
}

int GetFolderParent(void *hFolder, void **hParent) { LOCKED; return parent_of(hFolder, O_FOLDER, hParent); }
int GetItemParent(void *hItem, void **hParent) { LOCKED; return parent_of(hItem, O_MESSAGE, hParent); }

int CopyOrMoveFolder(void *hFolder, int move, void *hDestFolder)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr), *dest, *a;
	char *name;
	int clash;
	if (!f) return hr;
	if (!(dest = obj_of(hDestFolder, O_FOLDER, &hr))) return hr;
	if (!f->parent) return MAPI_E_NO_ACCESS;
	for (a = dest; a; a = a->parent)
		if (a == f) return MAPI_E_FOLDER_CYCLE;
	name = pl_str(&f->props, PROP_ID(PR_DISPLAY_NAME));
	clash = name && child_named(dest, name, move ? f : NULL);
	free(name);
	if (clash) return MAPI_E_COLLISION;
	if (!move) { folder_copy(f, dest); return S_OK; }
	list_remove(&f->parent->folders, f);
	f->parent = dest;
	list_add(&dest->folders, f);
	return S_OK;
}

/* ---------------------------------------------------------------- items */

int DeleteItem(void *hItem)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr);
	if (!m) return hr;
	list_remove(&m->parent->msgs, m);
	m->deleted = 1;
	return S_OK;
}

static void msg_move(Obj *m, Obj *dest)
{
	list_remove(&m->parent->msgs, m);
	m->parent = dest;
	list_add(&dest->msgs, m);
}

int CopyOrMoveItem(void *hItem, int move, void *hDestFolder)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr), *dest;
	if (!m) return hr;
	if (!(dest = obj_of(hDestFolder, O_FOLDER, &hr))) return hr;
	if (move) msg_move(m, dest);
	else msg_copy(m, dest);
	return S_OK;
}

/* ---------------------------------------------------------------- recipients */

static void rows_add(RowList *rl, PropList row)
{
	rl->v = grow(rl->v, &rl->cap, rl->n + 1, sizeof *rl->v);
	rl->v[rl->n++] = row;
}

static void rows_clear(RowList *rl)
{
	for (int i = 0; i < rl->n; i++) pl_clear(&rl->v[i]);
	free(rl->v);
	memset(rl, 0, sizeof *rl);
}

static Handle *rlist_new(const RowList *from)
{
	Handle *l = handle_new(H_RLIST);
	for (int i = 0; from && i < from->n; i++) rows_add(&l->rows, pl_copy(&from->v[i]));
	return l;
}

int CreateRecipientList(void *hSession, void **hAddrList)
{
	LOCKED;
	Handle *s = handle_of(hSession, H_SESSION);
	*hAddrList = NULL;
	if (!s) return MAPI_E_INVALID_OBJECT;
	*hAddrList = rlist_new(NULL);
	((Handle *)*hAddrList)->profile = s->profile;
	return S_OK;
}

int GetRecipientListCount(void *hAddrList, int *count)
{
	LOCKED;
	Handle *l = handle_of(hAddrList, H_RLIST);
	*count = 0;
	if (!l) return MAPI_E_INVALID_OBJECT;
	*count = l->rows.n;
	return S_OK;
}

int GetRecipientListItem(void *hAddrList, int index, void **hRecipient)
{
	LOCKED;
	Handle *l = handle_of(hAddrList, H_RLIST), *r;
	*hRecipient = NULL;
	if (!l) return MAPI_E_INVALID_OBJECT;
	if (index < 0 || index >= l->rows.n) return MAPI_E_NOT_FOUND;
	r = handle_new(H_RECIP);
	r->row = pl_copy(&l->rows.v[index]);
	*hRecipient = r;
	return S_OK;
}

int AddRecipient(void *hAddrList, int type, const char *name)
{
	LOCKED;
	Handle *l = handle_of(hAddrList, H_RLIST);
	PropList row = { 0 };
	if (!l) return MAPI_E_INVALID_OBJECT;
	if (!name || !*name) return E_INVALIDARG;
	set_str(&row, PR_DISPLAY_NAME, name);
	set_i64(&row, PR_RECIPIENT_TYPE, type);
	rows_add(&l->rows, row);
	return S_OK;
}

static void ab_sync(Obj *s);
static Obj *ab_find(Obj *s, const char *name);

/* Resolves one recipient row in place: an SMTP address becomes a one-off entry, another name the
 * address book entry that has it. */
static int resolve_row(PropList *row, Profile *pr)
{
	static const uint32_t copied[] = { PR_ENTRYID, PR_DISPLAY_NAME, PR_ADDRTYPE, PR_EMAIL_ADDRESS, PR_SMTP_ADDRESS,
		PR_OBJECT_TYPE, PR_DISPLAY_TYPE };
	char *name = pl_str(row, PROP_ID(PR_DISPLAY_NAME));
	size_t len;
	uint8_t *eid;
	int32_t ot = O_MAILUSER, dt = 0;
	Obj *e;
	Prop tmp;
	const Prop *p;
	if (name && !strchr(name, '@') && pr && (e = ab_find(pr->store, name))) {
		for (size_t i = 0; i < sizeof copied / sizeof *copied; i++)
			if ((p = row_prop(e, PROP_ID(copied[i]), &tmp))) { pl_put(row, prop_copy(p)); prop_free(&tmp); }
		free(name);
		return 1;
	}
	if (!name || !strchr(name, '@')) { free(name); return 0; }
	len = strlen(name);
	eid = calloc(1, 24 + 2 * (len + 1) + 5);
	memcpy(eid + 4, one_off_uid, 16);
	memcpy(eid + 24, name, len + 1);
	memcpy(eid + 24 + len + 1, "SMTP", 5);
	memcpy(eid + 24 + len + 6, name, len + 1);
	set_bin(row, PR_ENTRYID, eid, (uint32_t)(24 + 2 * (len + 1) + 5));
	set_str(row, PR_ADDRTYPE, "SMTP");
	set_str(row, PR_EMAIL_ADDRESS, name);
	set_bin(row, PR_OBJECT_TYPE, &ot, 4);
	set_bin(row, PR_DISPLAY_TYPE, &dt, 4);
	free(eid);
	free(name);
	return 1;
}

int ResolveNames(void *hAddrList, int allowDialog, const char *dialogTitle)
{
	LOCKED;
	Handle *l = handle_of(hAddrList, H_RLIST);
	HRESULT hr = S_OK;
	(void)allowDialog; (void)dialogTitle;
	if (!l) return MAPI_E_INVALID_OBJECT;
	for (int i = 0; i < l->rows.n; i++)
		if (!pl_get(&l->rows.v[i], PROP_ID(PR_ENTRYID)) && !resolve_row(&l->rows.v[i], l->profile))
			hr = MAPI_E_NOT_FOUND;
	return hr;
}

int CloseRecipientList(void *hAddrList)
{
	LOCKED;
	Handle *l = handle_of(hAddrList, H_RLIST);
	if (l) rows_clear(&l->rows);
	return close_handle(hAddrList, H_RLIST);
}

/* The value stays the recipient's until its next property read or its close. */
int GetRecipientProperty(void *hRecipient, uint32_t propId, void **propPtr)
{
	LOCKED;
	Handle *r = handle_of(hRecipient, H_RECIP);
	HRESULT hr;
	*propPtr = NULL;
	if (!r) return MAPI_E_INVALID_OBJECT;
	free(r->last);
	hr = value_of(NULL, &r->row, propId, &r->last);
	*propPtr = r->last;
	return hr;
}

int GetRecipientPropIdList(void *hRecipient, void **hListPtr)
{
	LOCKED;
	Handle *r = handle_of(hRecipient, H_RECIP);
	*hListPtr = NULL;
	if (!r) return MAPI_E_INVALID_OBJECT;
	*hListPtr = tag_list(NULL, &r->row);
	return S_OK;
}

int CloseRecipient(void *hRecipient)
{
	LOCKED;
	Handle *r = handle_of(hRecipient, H_RECIP);
	if (r) { pl_clear(&r->row); free(r->last); r->last = NULL; }
	return close_handle(hRecipient, H_RECIP);
}

int ModifyRecipients(void *hItem, void *hRecpList, int modType)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr);
	Handle *l = handle_of(hRecpList, H_RLIST);
	if (!m) return hr;
	if (!l) return MAPI_E_INVALID_OBJECT;
	if (modType == 0) rows_clear(&m->recips);           /* ModifyType.Set */
	else if (modType != 2) return MAPI_E_NO_SUPPORT;    /* ModifyType.Add appends */
	for (int i = 0; i < l->rows.n; i++) rows_add(&m->recips, pl_copy(&l->rows.v[i]));
	return S_OK;
}

int GetRecipients(void *hItem, void **hRecpList)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr);
	*hRecpList = NULL;
	if (!m) return hr;
	*hRecpList = rlist_new(&m->recips);
	((Handle *)*hRecpList)->profile = m->store->profile;
	return S_OK;
}

/* ---------------------------------------------------------------- sending */

static int mkdirs(const char *dir)
{
	char path[4096];
	snprintf(path, sizeof path, "%s", dir);
	for (char *p = path + 1; *p; p++)
		if (*p == '/') { *p = 0; mkdir(path, 0700); *p = '/'; }
	return mkdir(path, 0700) == 0 || access(path, W_OK) == 0;
}

static void write_addresses(FILE *f, const char *header, const Obj *m, int type)
{
	int first = 1;
	for (int i = 0; i < m->recips.n; i++) {
		const PropList *r = &m->recips.v[i];
		char *name, *email;
		if (pl_long(r, PROP_ID(PR_RECIPIENT_TYPE)) != type) continue;
		name = pl_str(r, PROP_ID(PR_DISPLAY_NAME));
		email = pl_str(r, PROP_ID(PR_EMAIL_ADDRESS));
		fprintf(f, "%s", first ? header : ",\n ");
		if (name && email && strcmp(name, email)) fprintf(f, "\"%s\" <%s>", name, email);
		else fprintf(f, "%s", email ? email : name ? name : "");
		first = 0;
		free(name);
		free(email);
	}
	if (!first) fprintf(f, "\n");
}

/* Writes the message as <spool>/<time>-<pid>-<n>.eml. */
static HRESULT spool(const Obj *m)
{
	const char *dir = getenv("FLATMAPI_SPOOL"), *home = getenv("HOME");
	const Profile *pr = m->store->profile;
	char def[4096], path[4200], date[64];
	const Prop *html = pl_get(&m->props, PROP_ID(PR_HTML));
	char *subject = pl_str(&m->props, PROP_ID(PR_SUBJECT)), *body = NULL;
	time_t now = time(NULL);
	FILE *f;

	if (!dir || !*dir) {
		snprintf(def, sizeof def, "%s/.flatmapi/spool", home ? home : ".");
		dir = def;
	}
	if (!mkdirs(dir)) { free(subject); return MAPI_E_DISK_ERROR; }
	snprintf(path, sizeof path, "%s/%ld-%d-%u.eml", dir, (long)now, (int)getpid(), ++spool_seq);
	if (!(f = fopen(path, "wb"))) { free(subject); return MAPI_E_DISK_ERROR; }
	strftime(date, sizeof date, "%a, %d %b %Y %H:%M:%S %z", localtime(&now));
	fprintf(f, "From: \"%s\" <%s>\n", pr->user, pr->email);
	write_addresses(f, "To: ", m, MAPI_TO);
	write_addresses(f, "Cc: ", m, MAPI_CC);
	write_addresses(f, "Bcc: ", m, MAPI_BCC);
	fprintf(f, "Subject: %s\nDate: %s\nMIME-Version: 1.0\n", subject ? subject : "", date);
	fprintf(f, "Content-Type: text/%s; charset=utf-8\n\n", html && PROP_TYPE(html->tag) == PT_BINARY ? "html" : "plain");
	if (html && PROP_TYPE(html->tag) == PT_BINARY) fwrite(html->data, 1, html->cb, f);
	else if ((body = pl_str(&m->props, PROP_ID(PR_BODY)))) fputs(body, f);
	fputs("\n", f);
	free(subject);
	free(body);
	return fclose(f) == 0 ? S_OK : MAPI_E_DISK_ERROR;
}

int SendItem(void *hItem)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr), *dest = NULL;
	const Prop *sentId;
	int64_t now = now_filetime();
	if (!m) return hr;
	if (!m->recips.n) return MAPI_E_NO_RECIPIENTS;
	if ((hr = spool(m)) != S_OK) return hr;
	set_i64(&m->props, PR_MESSAGE_FLAGS,
		(pl_long(&m->props, PROP_ID(PR_MESSAGE_FLAGS)) & ~(MSGFLAG_UNSENT | MSGFLAG_SUBMIT)) | MSGFLAG_READ);
	set_i64(&m->props, PR_CLIENT_SUBMIT_TIME, now);
	set_i64(&m->props, PR_MESSAGE_DELIVERY_TIME, now);
	set_str(&m->props, PR_SENDER_NAME, m->store->profile->user);
	set_str(&m->props, PR_SENDER_ADDRTYPE, "SMTP");
	set_str(&m->props, PR_SENDER_EMAIL_ADDRESS, m->store->profile->email);
	/* the sent copy goes where PR_SENTMAIL_ENTRYID points, else to Sent Items */
	if ((sentId = pl_get(&m->props, PROP_ID(PR_SENTMAIL_ENTRYID))) && PROP_TYPE(sentId->tag) == PT_BINARY)
		dest = obj_from_id(sentId->data, (int)sentId->cb, 1 << O_FOLDER, m->store, &hr);
	msg_move(m, dest ? dest : m->store->sent);
	return S_OK;
}

/* ---------------------------------------------------------------- files */

/* A file name as DotMAPI builds it, with backslashes, as a path of this system (malloc'd). */
static char *native_path(const char *fn)
{
	char *p = strdup(fn);
	for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
	return p;
}

static unsigned char *read_file(const char *path, uint32_t *cb)
{
	FILE *f = fopen(path, "rb");
	unsigned char *buf = NULL;
	size_t n = 0, got;
	if (!f) return NULL;
	do {
		buf = realloc(buf, n + 65536);
		got = fread(buf + n, 1, 65536, f);
		n += got;
	} while (got == 65536);
	fclose(f);
	*cb = (uint32_t)n;
	return buf;
}

static int write_file(const char *path, const void *data, size_t cb)
{
	FILE *f = fopen(path, "wb");
	if (!f) return 0;
	fwrite(data, 1, cb, f);
	return fclose(f) == 0;
}

/* ---------------------------------------------------------------- attachments */

enum { ATTACH_BY_VALUE = 1, ATTACH_BY_REFERENCE, ATTACH_BY_REF_RESOLVE, ATTACH_BY_REF_ONLY };

int GetItemAttachments(void *hItem, void *hFilter, void **hAttachTable)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr);
	*hAttachTable = NULL;
	if (!m) return hr;
	return table_new(T_ATTACHS, m, NULL, hFilter, hAttachTable);
}

/* A file is attached by value (its bytes) or by reference (its path); an embedded or OLE
 * attachment may come without a file. */
int AddItemAttach(void *hItem, const char *fileName, int attachType, uint32_t position, const char *displayName, void **hAttach)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr), *a;
	char *path = NULL;
	const char *base = NULL;
	unsigned char *data = NULL;
	uint32_t cb = 0;
	int byRef = attachType >= ATTACH_BY_REFERENCE && attachType <= ATTACH_BY_REF_ONLY;
	*hAttach = NULL;
	if (!m) return hr;
	if (fileName && *fileName) {
		path = native_path(fileName);
		base = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
		if (byRef ? access(path, R_OK) != 0 : !(data = read_file(path, &cb))) { free(path); return MAPI_E_NOT_FOUND; }
	} else if (attachType == ATTACH_BY_VALUE || byRef) return E_INVALIDARG;
	a = obj_new(O_ATTACH, m->store);
	a->parent = m;
	set_i64(&a->props, PR_ATTACH_NUM, m->attachs.n);
	set_i64(&a->props, PR_ATTACH_METHOD, attachType);
	set_i64(&a->props, PR_RENDERING_POSITION, (int32_t)position);
	if (data) set_bin(&a->props, PR_ATTACH_DATA_BIN, data, cb);
	if (byRef) set_str(&a->props, PR_ATTACH_PATHNAME, path);
	if (base) {
		set_str(&a->props, PR_ATTACH_LONG_FILENAME, base);
		set_str(&a->props, PR_ATTACH_FILENAME, base);
	}
	if (displayName || base) set_str(&a->props, PR_DISPLAY_NAME, displayName ? displayName : base);
	list_add(&m->attachs, a);
	free(data);
	free(path);
	*hAttach = obj_handle(a);
	return S_OK;
}

int SaveAttachChanges(void *hAttach)
{
	LOCKED;
	HRESULT hr;
	return obj_of(hAttach, O_ATTACH, &hr) ? S_OK : hr;
}

int GetAttachParent(void *hAttach, void **hParentMessage) { LOCKED; return parent_of(hAttach, O_ATTACH, hParentMessage); }

int SaveAttachToFile(void *hAttach, const char *fileName)
{
	LOCKED;
	HRESULT hr;
	Obj *a = obj_of(hAttach, O_ATTACH, &hr);
	const Prop *data;
	char *path, *from;
	unsigned char *bytes;
	uint32_t cb;
	int ok = 0;
	if (!a) return hr;
	if (!fileName) return E_INVALIDARG;
	path = native_path(fileName);
	if ((data = pl_get(&a->props, PROP_ID(PR_ATTACH_DATA_BIN))) && PROP_TYPE(data->tag) == PT_BINARY)
		ok = write_file(path, data->data, data->cb) ? 1 : -1;
	else if ((from = pl_str(&a->props, PROP_ID(PR_ATTACH_PATHNAME)))) {
		if ((bytes = read_file(from, &cb))) { ok = write_file(path, bytes, cb) ? 1 : -1; free(bytes); }
		free(from);
	}
	free(path);
	return ok > 0 ? S_OK : ok < 0 ? MAPI_E_DISK_ERROR : MAPI_E_NOT_FOUND;
}

int DeleteAttach(void *hAttach)
{
	LOCKED;
	HRESULT hr;
	Obj *a = obj_of(hAttach, O_ATTACH, &hr);
	if (!a) return hr;
	list_remove(&a->parent->attachs, a);
	a->deleted = 1;
	return S_OK;
}

/* ---------------------------------------------------------------- address book */

static const GUID PSETID_Address = { 0x00062004, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* A named property (by its PSETID_Address id) of a message, as UTF-8, or NULL. */
static char *address_str(const Obj *m, uint32_t lid)
{
	uint32_t id;
	if (named_id(PSETID_Address, 0, lid, NULL, 0, &id) != S_OK) return NULL;
	return pl_str(&m->props, PROP_ID(id));
}

/* Makes the Contacts container's entries those of the Contacts folder's contacts and lists. */
static void ab_sync(Obj *s)
{
	Obj *pab = s->pab, *f = s->contacts;
	pab->msgs.n = 0;
	for (int i = 0; f && !f->deleted && i < f->msgs.n; i++) {
		Obj *m = f->msgs.v[i], *e;
		char *cls = pl_str(&m->props, PROP_ID(PR_MESSAGE_CLASS)), *name, *email, *type;
		int dl = cls && strncmp(cls, "IPM.DistList", 12) == 0, type_ok = dl || (cls && strncmp(cls, "IPM.Contact", 11) == 0);
		int32_t dt = dl;
		free(cls);
		if (!type_ok) continue;
		if (!m->ab || m->ab->type != (dl ? O_DISTLIST : O_MAILUSER)) m->ab = obj_new(dl ? O_DISTLIST : O_MAILUSER, s);
		e = m->ab;
		pl_clear(&e->props);
		e->props = pl_copy(&m->props);
		e->parent = pab;
		name = pl_str(&m->props, PROP_ID(PR_DISPLAY_NAME));
		if (!name) name = address_str(m, 0x8080);                       /* Email1DisplayName */
		if (!name) name = pl_str(&m->props, PROP_ID(PR_SUBJECT));
		email = dl ? NULL : address_str(m, 0x8083);                     /* Email1EmailAddress */
		type = dl ? strdup("MAPIPDL") : address_str(m, 0x8082);          /* Email1AddrType */
		if (name) set_str(&e->props, PR_DISPLAY_NAME, name);
		set_str(&e->props, PR_ADDRTYPE, type ? type : "SMTP");
		if (email) { set_str(&e->props, PR_EMAIL_ADDRESS, email); set_str(&e->props, PR_SMTP_ADDRESS, email); }
		else if (dl && name) set_str(&e->props, PR_EMAIL_ADDRESS, name);
		set_bin(&e->props, PR_DISPLAY_TYPE, &dt, 4);
		list_add(&pab->msgs, e);
		free(name); free(email); free(type);
	}
}

/* The address book entry a name resolves to: the one whose display name or address it is, else the
 * one whose display name it begins. */
static Obj *ab_find(Obj *s, const char *name)
{
	Obj *prefix = NULL;
	ab_sync(s);
	for (int c = 0; c < s->ab_root->folders.n; c++) {
		Obj *cont = s->ab_root->folders.v[c];
		for (int i = 0; i < cont->msgs.n; i++) {
			Obj *e = cont->msgs.v[i];
			char *dn = pl_str(&e->props, PROP_ID(PR_DISPLAY_NAME)), *em = pl_str(&e->props, PROP_ID(PR_EMAIL_ADDRESS));
			int exact = (dn && strcasecmp(dn, name) == 0) || (em && strcasecmp(em, name) == 0);
			if (!exact && !prefix && dn && strncasecmp(dn, name, strlen(name)) == 0) prefix = e;
			free(dn); free(em);
			if (exact) return e;
		}
	}
	return prefix;
}

static int session_ab(void *hSession, int which, void **out)
{
	Handle *s = handle_of(hSession, H_SESSION);
	Obj *st;
	*out = NULL;
	if (!s) return MAPI_E_INVALID_OBJECT;
	st = s->profile->store;
	*out = obj_handle(which == 0 ? st->ab_root : which == 1 ? st->pab : which == 2 ? st->gal : st->user);
	return S_OK;
}

int GetRootAddressList(void *hSession, void **hList) { LOCKED; return session_ab(hSession, 0, hList); }
int GetPAB(void *hSession, void **hList) { LOCKED; return session_ab(hSession, 1, hList); }
int GetDefaultAddressList(void *hSession, void **hList) { LOCKED; return session_ab(hSession, 2, hList); }
int GetCurrentUser(void *hSession, void **hMailUser) { LOCKED; return session_ab(hSession, 3, hMailUser); }

int GetAddressLists(void *hList, void **hTable)
{
	LOCKED;
	HRESULT hr;
	Obj *c = obj_of(hList, O_ABCONT, &hr);
	*hTable = NULL;
	if (!c) return hr;
	return table_new(T_ABLISTS, c, NULL, NULL, hTable);
}

int GetAddressEntries(void *hList, void *filter, void **hTable)
{
	LOCKED;
	HRESULT hr;
	Obj *c = obj_of(hList, O_ABCONT, &hr);
	*hTable = NULL;
	if (!c) return hr;
	if (c == c->store->pab) ab_sync(c->store);
	return table_new(T_ABENTRIES, c, NULL, filter, hTable);
}

/* The host's address dialogs: none is shown. */
int ShowAddressDialog(void *hSession, const char *title)
{
	(void)title;
	return handle_of(hSession, H_SESSION) ? S_OK : MAPI_E_INVALID_OBJECT;
}

int SelectUsersFromDialog(void *hSession, const char *title, void **hAddrList)
{
	(void)title;
	return CreateRecipientList(hSession, hAddrList);
}

/* propList holds propCount values in DotMAPI's 24-byte slots. */
int AddRecipientWithProps(void *hAddrList, int propCount, const unsigned char *propList)
{
	LOCKED;
	Handle *l = handle_of(hAddrList, H_RLIST);
	PropList row = { 0 };
	Prop p;
	HRESULT hr;
	if (!l) return MAPI_E_INVALID_OBJECT;
	if (propCount < 1 || !propList) return E_INVALIDARG;
	for (int i = 0; i < propCount; i++) {
		if ((hr = prop_from_native(propList + i * 24, &p)) != S_OK) { pl_clear(&row); return hr; }
		pl_put(&row, p);
	}
	if (!pl_get(&row, PROP_ID(PR_RECIPIENT_TYPE))) set_i64(&row, PR_RECIPIENT_TYPE, MAPI_TO);
	rows_add(&l->rows, row);
	return S_OK;
}

/* Blocks for values the caller builds; DotMAPI frees none of them, so neither is a chain kept. */
int Allocate(int len, void **ptr)
{
	*ptr = calloc(1, len > 0 ? (size_t)len : 1);
	return *ptr ? S_OK : E_INVALIDARG;
}

int AllocateMore(int len, void *owner, void **ptr)
{
	(void)owner;
	return Allocate(len, ptr);
}

/* ---------------------------------------------------------------- named property info */

/* A block whose first pointer leads to a MAPINAMEID (GUID pointer, kind, then a 32-bit id or a
 * name pointer, each in a pointer-sized field), followed by the GUID and the name as UTF-8. */
int GetCustomPropInfo(void *hItem, uint32_t propId, void **hInfo)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	const size_t w = sizeof(void *);
	NamedProp *np;
	char *name = NULL;
	uint32_t cb = 0, idx = PROP_ID(propId) - 0x8000;
	unsigned char *b;
	*hInfo = NULL;
	if (!o) return hr;
	if (PROP_ID(propId) < 0x8000 || idx >= (uint32_t)nnamed) return MAPI_E_NOT_FOUND;
	np = &named[idx];
	if (np->byName) name = utf16_to_utf8(np->name, &cb);
	b = calloc(1, 4 * w + 16 + cb);
	put_ptr(b, b + w);
	put_ptr(b + w, b + 4 * w);
	put_u32(b + 2 * w, np->byName ? 1 : 0);     /* MNID_STRING : MNID_ID */
	memcpy(b + 4 * w, &np->guid, 16);
	if (name) { memcpy(b + 4 * w + 16, name, cb); put_ptr(b + 3 * w, b + 4 * w + 16); }
	else put_u32(b + 3 * w, np->lid);
	free(name);
	*hInfo = b;
	return S_OK;
}

/* Takes the block or the MAPINAMEID inside it, which is what DotMAPI passes. */
int FreeCustomPropInfo(void *hInfo)
{
	unsigned char *p = hInfo;
	if (!p) return S_OK;
	free(get_ptr(p) == p + sizeof(void *) ? p : p - sizeof(void *));
	return S_OK;
}

/* ---------------------------------------------------------------- item files and folder.xml */

static const char item_magic[8] = { 'F', 'M', 'A', 'P', 'I', 'M', 'S', 'G' };

static void write_u32(FILE *f, uint32_t v) { fwrite(&v, 4, 1, f); }

static void write_props(FILE *f, const PropList *pl)
{
	write_u32(f, (uint32_t)pl->n);
	for (int i = 0; i < pl->n; i++) {
		write_u32(f, pl->v[i].tag);
		write_u32(f, pl->v[i].n);
		write_u32(f, pl->v[i].cb);
		fwrite(pl->v[i].data, 1, pl->v[i].cb, f);
	}
}

static int read_u32(const unsigned char **at, const unsigned char *end, uint32_t *v)
{
	if (end - *at < 4) return 0;
	memcpy(v, *at, 4);
	*at += 4;
	return 1;
}

static int read_props(const unsigned char **at, const unsigned char *end, PropList *pl)
{
	uint32_t n, tag, cnt, cb;
	if (!read_u32(at, end, &n)) return 0;
	while (n--) {
		Prop p;
		if (!read_u32(at, end, &tag) || !read_u32(at, end, &cnt) || !read_u32(at, end, &cb) || (uint32_t)(end - *at) < cb) return 0;
		p = mk_prop(tag, *at, cb);
		p.n = cnt;
		pl_put(pl, p);
		*at += cb;
	}
	return 1;
}

/* The item file: the magic, the properties, the recipients and the attachments, each a property list. */
int ExportItemToDocFile(void *hItem, int isFolder, const uint16_t *fn)
{
	LOCKED;
	HRESULT hr;
	Obj *m = obj_of(hItem, O_MESSAGE, &hr);
	uint32_t cb;
	char *u8, *path;
	FILE *f;
	int ok;
	if (!m) return hr;
	if (isFolder) return MAPI_E_NO_SUPPORT;
	if (!fn) return E_INVALIDARG;
	u8 = utf16_to_utf8(fn, &cb);
	path = native_path(u8);
	free(u8);
	f = fopen(path, "wb");
	free(path);
	if (!f) return MAPI_E_DISK_ERROR;
	fwrite(item_magic, 1, sizeof item_magic, f);
	write_props(f, &m->props);
	write_u32(f, (uint32_t)m->recips.n);
	for (int i = 0; i < m->recips.n; i++) write_props(f, &m->recips.v[i]);
	write_u32(f, (uint32_t)m->attachs.n);
	for (int i = 0; i < m->attachs.n; i++) write_props(f, &m->attachs.v[i]->props);
	ok = !ferror(f);
	return fclose(f) == 0 && ok ? S_OK : MAPI_E_DISK_ERROR;
}

int ImportItemFromDocFile(void *hFolder, const uint16_t *fn, void **hItem)
{
	LOCKED;
	HRESULT hr;
	Obj *f = obj_of(hFolder, O_FOLDER, &hr), *m;
	uint32_t cb, n;
	char *u8, *path;
	unsigned char *data;
	const unsigned char *at, *end;
	int ok;
	*hItem = NULL;
	if (!f) return hr;
	if (!fn) return E_INVALIDARG;
	u8 = utf16_to_utf8(fn, &cb);
	path = native_path(u8);
	free(u8);
	data = read_file(path, &cb);
	free(path);
	if (!data) return MAPI_E_NOT_FOUND;
	at = data + sizeof item_magic;
	end = data + cb;
	if (cb < sizeof item_magic || memcmp(data, item_magic, sizeof item_magic)) { free(data); return MAPI_E_INVALID_OBJECT; }
	m = obj_new(O_MESSAGE, f->store);
	m->parent = f;
	ok = read_props(&at, end, &m->props) && read_u32(&at, end, &n);
	for (uint32_t i = 0; ok && i < n; i++) {
		PropList row = { 0 };
		ok = read_props(&at, end, &row);
		rows_add(&m->recips, row);
	}
	ok = ok && read_u32(&at, end, &n);
	for (uint32_t i = 0; ok && i < n; i++) {
		Obj *a = obj_new(O_ATTACH, f->store);
		a->parent = m;
		list_add(&m->attachs, a);
		ok = read_props(&at, end, &a->props);
	}
	free(data);
	if (!ok) { m->deleted = 1; return MAPI_E_INVALID_OBJECT; }
	list_add(&f->msgs, m);
	*hItem = obj_handle(m);
	return S_OK;
}

static void xml_text(FILE *f, const char *s)
{
	for (; *s; s++) {
		if (*s == '<') fputs("&lt;", f);
		else if (*s == '>') fputs("&gt;", f);
		else if (*s == '&') fputs("&amp;", f);
		else fputc(*s, f);
	}
}

/* folder.xml: one <prop id="0x%08x"> per stored property of a type that a folder import reads,
 * strings under their 8-bit tag; a date as "high,low" of its FILETIME; a binary as hex bytes with a
 * len attribute. */
int GenerateXML(void *hItem, const char *fn)
{
	LOCKED;
	HRESULT hr;
	Obj *o = obj_of(hItem, 0, &hr);
	char *path;
	FILE *f;
	if (!o) return hr;
	if (!fn) return E_INVALIDARG;
	path = native_path(fn);
	f = fopen(path, "wb");
	free(path);
	if (!f) return MAPI_E_DISK_ERROR;
	fputs("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<folder>\n", f);
	for (int i = 0; i < o->props.n; i++) {
		const Prop *p = &o->props.v[i];
		uint32_t type = PROP_TYPE(p->tag), tag = p->tag;
		int64_t ft;
		char *s;
		if (is_string(type)) tag = (tag & 0xFFFF0000) | PT_STRING8;
		else if (type != 0x0003 && type != 0x000B && type != 0x0040 && type != PT_BINARY) continue;
		fprintf(f, "  <prop id=\"0x%08x\"", tag);
		if (type == PT_BINARY) fprintf(f, " len=\"%u\"", p->cb);
		fputs(">", f);
		if (is_string(type)) { s = str_at(p, 0); xml_text(f, s); free(s); }
		else if (type == 0x0003) fprintf(f, "%d", *(int32_t *)p->data);
		else if (type == 0x000B) fputs(*(int16_t *)p->data ? "true" : "false", f);
		else if (type == 0x0040) { memcpy(&ft, p->data, 8); fprintf(f, "%u,%u", (uint32_t)((uint64_t)ft >> 32), (uint32_t)ft); }
		else for (uint32_t j = 0; j < p->cb; j++) fprintf(f, "%02x ", p->data[j]);
		fputs("</prop>\n", f);
	}
	fputs("</folder>\n", f);
	return fclose(f) == 0 ? S_OK : MAPI_E_DISK_ERROR;
}
