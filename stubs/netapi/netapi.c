/*
 * Stand-in for the Windows network API (mpr.dll, Netapi32.dll, advapi32.dll) on Linux.
 *
 * This is not the Windows library: it is a small C library that the build compiles with the
 * machine's gcc into libmpr.so, libNetapi32.so and libadvapi32.so beside Clouds.dll, where Mono
 * finds them for [DllImport("mpr.dll")], ("Netapi32.dll") and ("advapi32.dll"). It answers only
 * the functions src/UDP.cs and src/UDP.IsilonUsersAndHelpers.cs declare, in the layouts those declarations read:
 *
 * - The host's user list is this machine's own accounts (getpwent); each account's SID is
 *   S-1-22-1-<uid>. Server names are not looked at.
 * - Netapi32 strings are UTF-16 (the parameters are marshalled as LPWStr, the results are read
 *   with PtrToStringUni and a CharSet.Unicode struct).
 * - ConvertSidToStringSid is declared CharSet.Auto with an LPTStr string: Mono on Linux
 *   marshals that as UTF-8, so the SID text is returned as a malloc'd char string (Mono frees it).
 * - WNetAddConnection2 records the remote name and succeeds; WNetCancelConnection2 forgets a
 *   recorded name and succeeds, and answers ERROR_NOT_CONNECTED for a name never connected, as
 *   Windows does. WNetAddConnection3 succeeds and does nothing.
 */
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/types.h>
#include <unistd.h>

#define NERR_Success 0
#define ERROR_MORE_DATA 234
#define ERROR_INVALID_LEVEL 124
#define ERROR_NOT_ENOUGH_MEMORY 8
#define NERR_UserNotFound 2221
#define ERROR_NOT_CONNECTED 2250
#define UF_NORMAL_ACCOUNT 0x0200

typedef uint16_t wchar16;

/* NET_DISPLAY_USER as declared in UDP.IsilonUsersAndHelpers.cs (sequential, natural alignment). */
typedef struct {
    wchar16 *usri1_name;
    wchar16 *usri1_comment;
    uint32_t usri1_flags;
    wchar16 *usri1_full_name;
    uint32_t usri1_user_id;
    uint32_t usri1_next_index;
} NET_DISPLAY_USER;

/* USER_INFO_23 as declared in UDP.IsilonUsersAndHelpers.cs. */
typedef struct {
    wchar16 *usri23_name;
    wchar16 *usri23_full_name;
    wchar16 *usri23_usr_comment;
    int32_t usri1008_flags;
    void *usri23_user_sid;
} USER_INFO_23;

/* A SID with two sub-authorities: S-1-22-1-<uid>. */
typedef struct {
    uint8_t Revision;
    uint8_t SubAuthorityCount;
    uint8_t IdentifierAuthority[6];
    uint32_t SubAuthority[2];
} SID2;

/* NETRESOURCE as declared in UDP.IsilonUsersAndHelpers.cs (a class, passed by reference; strings UTF-8). */
typedef struct {
    int32_t dwScope;
    int32_t dwType;
    int32_t dwDisplayType;
    int32_t dwUsage;
    char *lpLocalName;
    char *lpRemoteName;
    char *lpComment;
    char *lpProvider;
} NETRESOURCE;

/* Buffers handed to the caller, zeroed. */
static void *net_alloc(size_t size)
{
    return calloc(1, size);
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}

/* UTF-16 from UTF-8, into dst (units free); returns the units written with the NUL. */
static size_t to_utf16(const char *src, wchar16 *dst)
{
    const unsigned char *s = (const unsigned char *)src;
    size_t n = 0;
    while (*s) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*s & 0xC0) == 0x80)
            c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            dst[n++] = (wchar16)(0xD800 | (c >> 10));
            dst[n++] = (wchar16)(0xDC00 | (c & 0x3FF));
        } else {
            dst[n++] = (wchar16)c;
        }
    }
    dst[n++] = 0;
    return n;
}

/* UTF-8 from UTF-16 (malloc'd). */
static char *to_utf8(const wchar16 *src)
{
    size_t len = 0, n = 0;
    while (src[len])
        len++;
    char *out = malloc(len * 3 + 1);
    if (out == NULL)
        return NULL;
    for (size_t i = 0; i < len; i++) {
        uint32_t c = src[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && src[i + 1] >= 0xDC00 && src[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
    return out;
}

/* The full name is the first field of the GECOS text. */
static size_t full_name_len(const struct passwd *pw)
{
    return pw->pw_gecos ? strcspn(pw->pw_gecos, ",") : 0;
}

static void copy_full_name(const struct passwd *pw, char *dst)
{
    size_t len = full_name_len(pw);
    memcpy(dst, pw->pw_gecos ? pw->pw_gecos : "", len);
    dst[len] = 0;
}

/* Level 1 (users) only. Index is the position in this machine's account list. */
unsigned int NetQueryDisplayInformation(const wchar16 *serverName, unsigned int level, unsigned int index,
                                        unsigned int entriesRequested, unsigned int prefMaxLength,
                                        unsigned int *entriesRead, void **buffer)
{
    (void)serverName;
    *entriesRead = 0;
    *buffer = NULL;
    if (level != 1)
        return ERROR_INVALID_LEVEL;

    struct passwd *pw;
    unsigned int total = 0;
    setpwent();
    while ((pw = getpwent()) != NULL)
        total++;
    if (index >= total) {
        endpwent();
        return NERR_Success;
    }

    /* Take entries from index on while they fit in prefMaxLength (always at least one). */
    unsigned int count = 0, i = 0;
    size_t bytes = 0;
    setpwent();
    while ((pw = getpwent()) != NULL && count < entriesRequested) {
        if (i++ < index)
            continue;
        size_t need = sizeof(NET_DISPLAY_USER)
                      + 2 * sizeof(wchar16) * (strlen(pw->pw_name) + full_name_len(pw) + 3);
        if (count > 0 && bytes + need > prefMaxLength)
            break;
        bytes += need;
        count++;
    }

    NET_DISPLAY_USER *users = net_alloc(bytes);
    if (users == NULL) {
        endpwent();
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    wchar16 *text = (wchar16 *)(users + count);
    char *full = NULL;
    i = 0;
    setpwent();
    while ((pw = getpwent()) != NULL && i < index + count) {
        if (i < index) {
            i++;
            continue;
        }
        NET_DISPLAY_USER *u = &users[i - index];
        u->usri1_name = text;
        text += to_utf16(pw->pw_name, text);
        u->usri1_comment = text;
        text += to_utf16("", text);
        full = malloc(full_name_len(pw) + 1);
        if (full != NULL) {
            copy_full_name(pw, full);
            u->usri1_full_name = text;
            text += to_utf16(full, text);
            free(full);
        }
        u->usri1_flags = UF_NORMAL_ACCOUNT;
        u->usri1_user_id = (uint32_t)pw->pw_uid;
        u->usri1_next_index = ++i;
    }
    endpwent();
    *entriesRead = count;
    *buffer = users;
    return index + count < total ? ERROR_MORE_DATA : NERR_Success;
}

/* Level 23 only: name, full name, comment, flags, SID (S-1-22-1-<uid>). */
int NetUserGetInfo(const wchar16 *serverName, const wchar16 *userName, int level, void **bufPtr)
{
    (void)serverName;
    *bufPtr = NULL;
    if (level != 23)
        return ERROR_INVALID_LEVEL;
    char *name = to_utf8(userName);
    if (name == NULL)
        return ERROR_NOT_ENOUGH_MEMORY;
    struct passwd *pw = getpwnam(name);
    free(name);
    if (pw == NULL)
        return NERR_UserNotFound;

    size_t nlen = strlen(pw->pw_name), flen = full_name_len(pw);
    size_t bytes = sizeof(USER_INFO_23) + sizeof(SID2) + 2 * sizeof(wchar16) * (nlen + flen + 3);
    USER_INFO_23 *info = net_alloc(bytes);
    if (info == NULL)
        return ERROR_NOT_ENOUGH_MEMORY;
    SID2 *sid = (SID2 *)(info + 1);
    wchar16 *text = (wchar16 *)(sid + 1);
    char *full = malloc(flen + 1);
    if (full == NULL) {
        NetApiBufferFree(info);
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    copy_full_name(pw, full);

    sid->Revision = 1;
    sid->SubAuthorityCount = 2;
    sid->IdentifierAuthority[5] = 22;
    sid->SubAuthority[0] = 1;
    sid->SubAuthority[1] = (uint32_t)pw->pw_uid;

    info->usri23_name = text;
    text += to_utf16(pw->pw_name, text);
    info->usri23_full_name = text;
    text += to_utf16(full, text);
    info->usri23_usr_comment = text;
    to_utf16("", text);
    free(full);
    info->usri1008_flags = UF_NORMAL_ACCOUNT;
    info->usri23_user_sid = sid;
    *bufPtr = info;
    return NERR_Success;
}

/* The SID text as a malloc'd UTF-8 string in *stringSid; returns TRUE (1) or FALSE (0). */
int ConvertSidToStringSid(const void *sid, char **stringSid)
{
    const SID2 *s = sid;
    if (s == NULL || s->Revision != 1 || stringSid == NULL)
        return 0;
    uint64_t authority = 0;
    for (int i = 0; i < 6; i++)
        authority = (authority << 8) | s->IdentifierAuthority[i];
    const uint32_t *sub = (const uint32_t *)((const char *)s + 8);
    char *out = malloc(24 + 11 * (size_t)s->SubAuthorityCount);
    if (out == NULL)
        return 0;
    int n = sprintf(out, "S-1-%llu", (unsigned long long)authority);
    for (int i = 0; i < s->SubAuthorityCount; i++)
        n += sprintf(out + n, "-%u", sub[i]);
    *stringSid = out;
    return 1;
}

/* mpr: the remote names connected so far. Strings here are UTF-8 (CharSet.Ansi under Mono). */
struct connection {
    struct connection *next;
    char name[];
};
static struct connection *connections;

int WNetAddConnection2(const NETRESOURCE *netResource, const char *password, const char *userName, unsigned int flags)
{
    (void)password; (void)userName; (void)flags;
    const char *name = netResource->lpRemoteName ? netResource->lpRemoteName : "";
    struct connection *c = malloc(sizeof *c + strlen(name) + 1);
    if (c == NULL)
        return ERROR_NOT_ENOUGH_MEMORY;
    strcpy(c->name, name);
    c->next = connections;
    connections = c;
    return 0;
}

int WNetAddConnection3(void *hWndOwner, const void *netResource, const char *password, const char *userName, int flags)
{
    (void)hWndOwner; (void)netResource; (void)password; (void)userName; (void)flags;
    return 0;
}

int WNetCancelConnection2(const char *name, int flags, int force)
{
    (void)flags; (void)force;
    for (struct connection **p = &connections; *p != NULL; p = &(*p)->next) {
        if (strcasecmp((*p)->name, name) == 0) {
            struct connection *c = *p;
            *p = c->next;
            free(c);
            return 0;
        }
    }
    return ERROR_NOT_CONNECTED;
}
