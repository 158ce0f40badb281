/* Stand-in for Windows Installer (msi.dll): what DTF calls for Conn, in memory. */
#include <locale.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
typedef unsigned short ch;
typedef struct E { int h; ch *k, *v; struct E *n; } E;
static E *list;
static int last = 1 << 16;
#define F(i) ((ch[]){ (i) + 1, 0 }) /* record field i; count at F(-2) */

static int size(ch *s) { int n = 2; while (*s++) n += 2; return n; }
static ch *dup(ch *s) { return memcpy(malloc(size(s)), s, size(s)); }
static ch **at(int h, ch *k)
{
	E *e = list;
	while (e && (e->h != h || size(e->k) != size(k) || memcmp(e->k, k, size(k)))) e = e->n;
	if (!e) e = malloc(sizeof *e), *e = (E){ h, dup(k), u"", list }, list = e;
	return &e->v;
}

int MsiGetMode() { return 0; }
int MsiSetProperty(int h, ch *k, ch *v) { *at(h, k) = dup(v ? v : u""); return 0; }
int MsiGetProperty(int h, ch *k, ch *buf, int *cch)
{
	int n = size(*at(h, k)) / 2, room = *cch;
	*cch = n - 1;
	return n > room ? 234 : !memcpy(buf, *at(h, k), n * 2);
}
int MsiCreateRecord(int count) { *at(++last, F(-2)) = dup(F(count - 1)); return last; }
int MsiRecordGetFieldCount(int r) { return **at(r, F(-2)); }
int MsiRecordSetString(int r, int i, ch *v) { *at(r, F(i)) = dup(v); return 0; }
int MsiProcessMessage(int h, int type, int r)
{
	uselocale(newlocale(LC_CTYPE_MASK, "C.UTF-8", 0));
	for (ch *s = *at(r, F(0)); *s; s++) printf("%lc", *s);
	puts("");
	return fflush(stdout);
}
int MsiCloseHandle(int h) { return 0; }
