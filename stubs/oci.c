/* Stand-in for Oracle's client library and server (libclntsh): accepts one login, ORACLE_LOGIN. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
typedef struct H { struct H *server; char name[256], password[256]; int code; } H;

int OCIHandleAlloc(H *parent, H **h) { *h = calloc(1, sizeof(H)); return 0; }
int OCIEnvCreate(H **env) { return OCIHandleAlloc(0, env); }
int OCIHandleFree(H *h) { free(h); return 0; }
int OCIServerDetach() { return 0; }
int OCIServerAttach(H *server, H *error, char *source) { strncpy(server->name, source, 255); return 0; }
int OCIAttrSet(H *h, int type, void *value, int size, int attribute)
{
	if (attribute == 6) h->server = value;
	if (attribute == 22) strncpy(h->name, value, 255);
	if (attribute == 23) strncpy(h->password, value, 255);
	return 0;
}
int OCISessionBegin(H *service, H *error, H *session)
{
	char login[999], *want = getenv("ORACLE_LOGIN");
	snprintf(login, 999, "%s/%s@%s", session->name, session->password, service->server->name);
	return -!!(error->code = want && !strcmp(login, want) ? 0 : 1017);
}
int OCIErrorGet(H *error, int record, char *state, int *code, char *text, int size)
{
	if (record > 1 || !(*code = error->code)) return 100;
	snprintf(text, size, "ORA-01017: invalid username/password; logon denied");
	return 0;
}
int OCICharSetToUnicode(H *env, short *dst, size_t room, char *src, size_t length, size_t *size)
{
	for (*size = 0; *size < length && src[*size]; ++*size)
		if (dst && *size < room) dst[*size] = src[*size];
	return 0;
}
