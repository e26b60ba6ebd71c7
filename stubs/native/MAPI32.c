/*
 * Stand-in for the mail client's MAPI32.DLL (Simple MAPI), which this machine has no mail client
 * for. Its MAPISendMail takes what the send dialog would show - subject, body, each recipient's
 * class, name and address, each file's path - writes it to MAPI32.DLL.log in the temp folder
 * ($TMPDIR, else /tmp), one field a line, and answers success (SUCCESS_SUCCESS, 0).
 * Built as libMAPI32.DLL.so, the name Mono probes for "MAPI32.DLL".
 */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>

typedef struct
{
    uint32_t ulReserved;
    uint32_t ulRecipClass;
    char *lpszName;
    char *lpszAddress;
    uint32_t ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct
{
    uint32_t ulReserved;
    uint32_t flFlags;
    uint32_t nPosition;
    char *lpszPathName;
    char *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct
{
    uint32_t ulReserved;
    char *lpszSubject;
    char *lpszNoteText;
    char *lpszMessageType;
    char *lpszDateReceived;
    char *lpszConversationID;
    uint32_t flFlags;
    MapiRecipDesc *lpOriginator;
    uint32_t nRecipCount;
    MapiRecipDesc *lpRecips;
    uint32_t nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

static const char *text(const char *s)
{
    return s ? s : "";
}

uint32_t MAPISendMail(void *lhSession, void *ulUIParam, MapiMessage *lpMessage, uint32_t flFlags, uint32_t ulReserved)
{
    char path[4096];
    const char *tmp = getenv("TMPDIR");
    snprintf(path, sizeof path, "%s/MAPI32.DLL.log", tmp && *tmp ? tmp : "/tmp");
    FILE *f = fopen(path, "w");
    if (!f)
        return 2; /* MAPI_E_FAILURE */
    fprintf(f, "flags=%u\n", flFlags);
    fprintf(f, "subject=%s\n", text(lpMessage->lpszSubject));
    fprintf(f, "body=%s\n", text(lpMessage->lpszNoteText));
    fprintf(f, "recipients=%u%s\n", lpMessage->nRecipCount, lpMessage->lpRecips ? "" : " (no block)");
    for (uint32_t i = 0; lpMessage->lpRecips && i < lpMessage->nRecipCount; i++)
        fprintf(f, "recipient class=%u name=%s address=%s\n", lpMessage->lpRecips[i].ulRecipClass,
                text(lpMessage->lpRecips[i].lpszName), text(lpMessage->lpRecips[i].lpszAddress));
    for (uint32_t i = 0; lpMessage->lpFiles && i < lpMessage->nFileCount; i++)
        fprintf(f, "file path=%s\n", text(lpMessage->lpFiles[i].lpszPathName));
    fclose(f);
    return 0;
}
