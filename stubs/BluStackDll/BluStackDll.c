/*
 * Stand-in for BluStackDll, the native BluStack Bluetooth stack, which cannot be had here.
 * Built with gcc as libBluStackDll.so; Mono finds it for the forms' DllImport("BluStackDll.dll").
 * It keeps the local radio's state, and plays the remote devices from a folder world: the folder
 * named by BLUSTACK_DEVICES holds one sub-folder per device, with its `device` file (address,
 * class, name), its `card.vcf`, an `inbox/` for pushed objects and, for a folder-browsing server,
 * an `ftp/` root. Received business cards go to the folder named by BLUSTACK_SHARE, which holds
 * this machine's own card, `own.vcf`. The OBEX FTP requests are answered through the registered
 * handler, from one worker thread, in call order, after a short pause. Every call prints one line
 * on standard error: the call and its outcome.
 */
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define MAX_DEVICES 32
#define NAME_LENGTH 248
#define LIMITED_DISCOVERABLE_BIT 0x20 /* in the class's middle byte */

/* The forms' InquiryItems */
typedef struct
{
    uint8_t BDADDR[6];
    uint8_t PScanRepMode;
    uint8_t PScanPerMode;
    uint8_t PScanMode;
    uint8_t ClassOfDevice[3];
    uint8_t ClockOffset[2];
    uint8_t FriendlyName[NAME_LENGTH];
} InquiryItems;

typedef struct
{
    char folder[PATH_MAX];
    uint8_t bdaddr[6];
    uint8_t classOfDevice[3];
    char name[NAME_LENGTH];
} Device;

static const char *discoverabilityNames[] = { "non discoverable", "limited discoverable", "general discoverable" };

static int discoverability;
static int connectable;
static int pairable;
static int securityMode = 1;
static int vCardPull;

static int32_t SetRadioState(const char *call, int *state, int value, const char *outcome)
{
    *state = value;
    fprintf(stderr, "BluStackDll: %s: %s\n", call, outcome);
    return 0;
}

int32_t DeviceNonDiscoverable(void)
{
    return SetRadioState("DeviceNonDiscoverable", &discoverability, 0, discoverabilityNames[0]);
}

int32_t DeviceLimitedDiscoverable(void)
{
    return SetRadioState("DeviceLimitedDiscoverable", &discoverability, 1, discoverabilityNames[1]);
}

int32_t DeviceGeneralDiscoverable(void)
{
    return SetRadioState("DeviceGeneralDiscoverable", &discoverability, 2, discoverabilityNames[2]);
}

int32_t DeviceConnectable(void)
{
    return SetRadioState("DeviceConnectable", &connectable, 1, "connectable");
}

int32_t DeviceNonConnectable(void)
{
    return SetRadioState("DeviceNonConnectable", &connectable, 0, "non connectable");
}

int32_t DevicePairable(void)
{
    return SetRadioState("DevicePairable", &pairable, 1, "pairable");
}

int32_t DeviceNonPairable(void)
{
    return SetRadioState("DeviceNonPairable", &pairable, 0, "non pairable");
}

int32_t SetSecurityMode(uint16_t mode)
{
    securityMode = mode;
    fprintf(stderr, "BluStackDll: SetSecurityMode(%u): security mode %d\n", mode, securityMode);
    return 0;
}

int32_t SetVCardPull(uint16_t sendVCard)
{
    vCardPull = sendVCard != 0;
    fprintf(stderr, "BluStackDll: SetVCardPull(%u): vCard pull %s\n", sendVCard, vCardPull ? "on" : "off");
    return 0;
}

/* Reads "xx:xx:..." as printed by Utils, most significant byte first, into little-endian bytes. */
static int ParseBytes(const char *text, uint8_t *bytes, int count)
{
    for (int i = count - 1; i >= 0; i--)
    {
        unsigned int value;
        if (sscanf(text, "%2x", &value) != 1)
        {
            return -1;
        }
        bytes[i] = (uint8_t)value;
        text += 2;
        if (i > 0 && *text++ != ':')
        {
            return -1;
        }
    }
    return 0;
}

static void AddressString(const uint8_t *bdaddr, char *text)
{
    sprintf(text, "%02X:%02X:%02X:%02X:%02X:%02X", bdaddr[5], bdaddr[4], bdaddr[3], bdaddr[2], bdaddr[1], bdaddr[0]);
}

static int LoadDevice(const char *folder, Device *device)
{
    char path[PATH_MAX + 8];
    char line[512];
    int found = 0;
    snprintf(path, sizeof(path), "%s/device", folder);
    FILE *file = fopen(path, "r");
    if (file == NULL)
    {
        return -1;
    }
    memset(device, 0, sizeof(*device));
    snprintf(device->folder, sizeof(device->folder), "%s", folder);
    while (fgets(line, sizeof(line), file) != NULL)
    {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, "address=", 8) == 0)
        {
            found |= ParseBytes(line + 8, device->bdaddr, 6) == 0 ? 1 : 0;
        }
        else if (strncmp(line, "class=", 6) == 0)
        {
            found |= ParseBytes(line + 6, device->classOfDevice, 3) == 0 ? 2 : 0;
        }
        else if (strncmp(line, "name=", 5) == 0)
        {
            snprintf(device->name, sizeof(device->name), "%s", line + 5);
        }
    }
    fclose(file);
    return found == 3 ? 0 : -1;
}

static int CompareNames(const struct dirent **a, const struct dirent **b)
{
    return strcmp((*a)->d_name, (*b)->d_name);
}

static void FreeEntries(struct dirent **entries, int count)
{
    for (int i = 0; i < count; i++)
    {
        free(entries[i]);
    }
    if (count >= 0)
    {
        free(entries);
    }
}

/* The devices in range: every sub-folder of BLUSTACK_DEVICES with a readable device file. */
static int ScanWorld(Device *devices, int max)
{
    const char *world = getenv("BLUSTACK_DEVICES");
    struct dirent **entries;
    int count = 0;
    int entryCount = world != NULL ? scandir(world, &entries, NULL, CompareNames) : -1;
    for (int i = 0; i < entryCount; i++)
    {
        char folder[PATH_MAX];
        snprintf(folder, sizeof(folder), "%s/%s", world, entries[i]->d_name);
        if (entries[i]->d_name[0] != '.' && count < max && LoadDevice(folder, &devices[count]) == 0)
        {
            count++;
        }
    }
    FreeEntries(entries, entryCount);
    return count;
}

static int FindDevice(const uint8_t *bdaddr, Device *device)
{
    Device *devices = malloc(MAX_DEVICES * sizeof(Device));
    int count = ScanWorld(devices, MAX_DEVICES);
    int found = -1;
    for (int i = 0; i < count && found != 0; i++)
    {
        if (memcmp(devices[i].bdaddr, bdaddr, 6) == 0)
        {
            *device = devices[i];
            found = 0;
        }
    }
    free(devices);
    return found;
}

static int CopyFile(const char *from, const char *to)
{
    char buffer[8192];
    size_t length;
    FILE *in = fopen(from, "rb");
    if (in == NULL)
    {
        return -1;
    }
    FILE *out = fopen(to, "wb");
    if (out == NULL)
    {
        fclose(in);
        return -1;
    }
    while ((length = fread(buffer, 1, sizeof(buffer), in)) > 0)
    {
        fwrite(buffer, 1, length, out);
    }
    fclose(in);
    return fclose(out) == 0 ? 0 : -1;
}

/* Copies a file into the device's inbox under its own base name. */
static int PushToInbox(const Device *device, const char *filename, char *target)
{
    const char *slash = strrchr(filename, '/');
    snprintf(target, PATH_MAX, "%s/inbox", device->folder);
    mkdir(target, 0755);
    snprintf(target + strlen(target), PATH_MAX - strlen(target), "/%s", slash != NULL ? slash + 1 : filename);
    return CopyFile(filename, target);
}

/* A file of the share folder that BLUSTACK_SHARE names. */
static void SharePath(const char *file, const char *extension, char *path)
{
    const char *share = getenv("BLUSTACK_SHARE");
    snprintf(path, PATH_MAX, "%s/%s%s", share != NULL ? share : ".", file, extension);
}

/* Receives the device's card.vcf into the share folder as "<name>.vcf". */
static int PullCard(const Device *device, char *target)
{
    char card[PATH_MAX + 16];
    snprintf(card, sizeof(card), "%s/card.vcf", device->folder);
    SharePath(device->name, ".vcf", target);
    return CopyFile(card, target);
}

static Device discovered[MAX_DEVICES];
static int discoveredCount;

int32_t DeviceInquiry(uint8_t inquiryMode)
{
    Device *devices = malloc(MAX_DEVICES * sizeof(Device));
    int count = ScanWorld(devices, MAX_DEVICES);
    usleep(1000 * 1000);
    discoveredCount = 0;
    for (int i = 0; i < count; i++)
    {
        if (inquiryMode != 2 || (devices[i].classOfDevice[1] & LIMITED_DISCOVERABLE_BIT) != 0)
        {
            discovered[discoveredCount++] = devices[i];
        }
    }
    free(devices);
    fprintf(stderr, "BluStackDll: DeviceInquiry(%s): %d found\n", inquiryMode == 2 ? "limited" : "general", discoveredCount);
    return discoveredCount;
}

int32_t GetDiscoveredDevices(int32_t size, InquiryItems **outArray)
{
    int count = size < discoveredCount ? size : discoveredCount;
    InquiryItems *items = calloc(size > 0 ? size : 1, sizeof(InquiryItems));
    for (int i = 0; i < count; i++)
    {
        memcpy(items[i].BDADDR, discovered[i].bdaddr, 6);
        memcpy(items[i].ClassOfDevice, discovered[i].classOfDevice, 3);
        items[i].PScanRepMode = 1;
    }
    *outArray = items;
    fprintf(stderr, "BluStackDll: GetDiscoveredDevices(%d): %d handed over\n", size, count);
    return count;
}

int32_t NameDiscovery(const uint8_t *bdaddr, uint8_t *name)
{
    Device device;
    char address[18];
    AddressString(bdaddr, address);
    usleep(300 * 1000);
    if (FindDevice(bdaddr, &device) != 0)
    {
        fprintf(stderr, "BluStackDll: NameDiscovery(%s): no answer\n", address);
        return -1;
    }
    memset(name, 0, NAME_LENGTH);
    memcpy(name, device.name, strlen(device.name));
    fprintf(stderr, "BluStackDll: NameDiscovery(%s): %s\n", address, device.name);
    return 0;
}

int32_t PushObjectOPP(const uint8_t *bdaddr, const char *filename)
{
    Device device;
    char address[18];
    char target[PATH_MAX];
    AddressString(bdaddr, address);
    if (FindDevice(bdaddr, &device) != 0 || PushToInbox(&device, filename, target) != 0)
    {
        fprintf(stderr, "BluStackDll: PushObjectOPP(%s, %s): failed\n", address, filename);
        return -1;
    }
    fprintf(stderr, "BluStackDll: PushObjectOPP(%s, %s): pushed to %s\n", address, filename, target);
    return 0;
}

int32_t PullVCardOPP(const uint8_t *bdaddr)
{
    Device device;
    char address[18];
    char target[PATH_MAX];
    AddressString(bdaddr, address);
    if (FindDevice(bdaddr, &device) != 0 || PullCard(&device, target) != 0)
    {
        fprintf(stderr, "BluStackDll: PullVCardOPP(%s): failed\n", address);
        return -1;
    }
    fprintf(stderr, "BluStackDll: PullVCardOPP(%s): received %s\n", address, target);
    return 0;
}

int32_t ExchangeVCardOPP(const uint8_t *bdaddr)
{
    Device device;
    char address[18];
    char own[PATH_MAX];
    char sent[PATH_MAX];
    char received[PATH_MAX];
    AddressString(bdaddr, address);
    SharePath("own", ".vcf", own);
    if (FindDevice(bdaddr, &device) != 0 || PushToInbox(&device, own, sent) != 0 || PullCard(&device, received) != 0)
    {
        fprintf(stderr, "BluStackDll: ExchangeVCardOPP(%s): failed\n", address);
        return -1;
    }
    fprintf(stderr, "BluStackDll: ExchangeVCardOPP(%s): sent %s, received %s\n", address, sent, received);
    return 0;
}

/* OBEX FTP: the forms' OBEXResponse, HeaderList, HeaderListElement, Header and ObexSession */
#define OBEX_CONTINUE 0x90
#define OBEX_SUCCESS 0xA0
#define OBEX_BAD_REQUEST 0xC0
#define OBEX_FORBIDDEN 0xC3
#define OBEX_NOT_FOUND 0xC4
#define HEADER_LENGTH 0xC3
#define HEADER_BODY 0x48
#define HEADER_END_OF_BODY 0x49
#define SERVER_MAX_PACKET_SIZE 16384
#define ANSWER_PAUSE_MICROSECONDS (100 * 1000)

typedef struct
{
    uint8_t HId;
    void *HValue;
} Header;

typedef struct HeaderListElement
{
    Header header;
    struct HeaderListElement *next;
} HeaderListElement;

typedef struct
{
    HeaderListElement *HeadPtr;
    HeaderListElement *TailPtr;
    Header Temp;
    HeaderListElement *TravPtr;
} HeaderList;

typedef struct
{
    uint8_t code;
    uint16_t length;
    uint8_t BDADDR[6];
    uint8_t DLCI;
    HeaderList *headers;
} OBEXResponse;

typedef struct
{
    uint8_t DLCI;
    uint8_t BDADDR[6];
    uint8_t Version;
    uint8_t Flags;
    uint16_t MaxObexPacketSize;
    uint8_t Target[16];
    uint32_t ConnectionId;
    uint8_t Status;
} ObexSession;

typedef void (*OBEXResponseHandler)(int32_t status, OBEXResponse *response);

typedef enum { SET_PATH, GET, PUT, ABORT, DISCONNECT } Operation;

typedef struct Request
{
    Operation operation;
    uint32_t connectionId;
    uint8_t flags;
    char *name;
    char *type;
    uint8_t *data;
    uint16_t dataLength;
    uint8_t lastPacket;
    struct Request *next;
} Request;

/* The folder-browsing service's UUID, the OBEX Target of an FTP connection */
static const uint8_t ftpTarget[16] = { 0xF9, 0xEC, 0x7B, 0xC4, 0x95, 0x3C, 0x11, 0xD2, 0x98, 0x4E, 0x52, 0x54, 0x00, 0xDC, 0x9E, 0x09 };

static OBEXResponseHandler responseHandler;
static pthread_mutex_t queueLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t queueSignal = PTHREAD_COND_INITIALIZER;
static int workerRunning;
static Request *queueHead;
static Request *queueTail;

/* The one connection: its device, the current folder below ftp/, and the transfer under way */
static struct
{
    uint32_t id;
    Device device;
    uint16_t packetSize;
    char folder[PATH_MAX];
    FILE *get;
    uint32_t getLength;
    FILE *put;
    char putPath[PATH_MAX + NAME_MAX];
} session;
static uint32_t lastConnectionId;

static OBEXResponse *NewResponse(uint8_t code)
{
    OBEXResponse *response = calloc(1, sizeof(OBEXResponse));
    response->code = code;
    response->length = 3;
    memcpy(response->BDADDR, session.device.bdaddr, 6);
    response->DLCI = 2;
    response->headers = calloc(1, sizeof(HeaderList));
    return response;
}

static void AddHeader(OBEXResponse *response, uint8_t id, void *value, uint16_t wireLength)
{
    HeaderListElement *element = calloc(1, sizeof(HeaderListElement));
    element->header.HId = id;
    element->header.HValue = value;
    if (response->headers->TailPtr != NULL)
    {
        response->headers->TailPtr->next = element;
    }
    else
    {
        response->headers->HeadPtr = element;
    }
    response->headers->TailPtr = element;
    response->length += wireLength;
}

/* A Length header: 4 bytes, big endian */
static void AddLengthHeader(OBEXResponse *response, uint32_t length)
{
    uint8_t *value = malloc(4);
    value[0] = length >> 24;
    value[1] = length >> 16;
    value[2] = length >> 8;
    value[3] = length;
    AddHeader(response, HEADER_LENGTH, value, 5);
}

/* A Body or End-of-Body header: as on the wire after the id, a 2-byte big-endian length that
   counts the id and itself, then the data */
static void AddBodyHeader(OBEXResponse *response, uint8_t id, const void *data, uint16_t length)
{
    uint16_t wireLength = 3 + length;
    uint8_t *value = calloc(1, length + 2 < 16 ? 16 : length + 2);
    value[0] = wireLength >> 8;
    value[1] = wireLength;
    memcpy(value + 2, data, length);
    AddHeader(response, id, value, wireLength);
}

static void FreeResponse(OBEXResponse *response)
{
    HeaderListElement *element = response->headers->HeadPtr;
    while (element != NULL)
    {
        HeaderListElement *next = element->next;
        free(element->header.HValue);
        free(element);
        element = next;
    }
    free(response->headers);
    free(response);
}

static void CurrentFolder(char *path, size_t size)
{
    snprintf(path, size, "%s/ftp%s", session.device.folder, session.folder);
}

static void XmlEscaped(FILE *out, const char *text)
{
    for (; *text != 0; text++)
    {
        switch (*text)
        {
            case '&': fputs("&amp;", out); break;
            case '<': fputs("&lt;", out); break;
            case '>': fputs("&gt;", out); break;
            case '"': fputs("&quot;", out); break;
            default: fputc(*text, out); break;
        }
    }
}

/* The current folder as an OBEX folder-listing object, folders first */
static OBEXResponse *FolderListing(char *outcome)
{
    char folder[PATH_MAX + 8];
    char *listing = NULL;
    size_t length = 0;
    struct dirent **entries;
    FILE *out = open_memstream(&listing, &length);
    CurrentFolder(folder, sizeof(folder));
    int count = scandir(folder, &entries, NULL, CompareNames);
    fputs("<?xml version=\"1.0\"?>\n<!DOCTYPE folder-listing SYSTEM \"obex-folder-listing.dtd\">\n<folder-listing version=\"1.0\">\n", out);
    if (session.folder[0] != 0)
    {
        fputs("<parent-folder/>\n", out);
    }
    for (int pass = 0; pass < 2; pass++)
    {
        for (int i = 0; i < count; i++)
        {
            char path[PATH_MAX + NAME_MAX];
            char modified[20];
            struct stat info;
            snprintf(path, sizeof(path), "%s/%s", folder, entries[i]->d_name);
            if (entries[i]->d_name[0] == '.' || stat(path, &info) != 0 || S_ISDIR(info.st_mode) != (pass == 0))
            {
                continue;
            }
            strftime(modified, sizeof(modified), "%Y%m%dT%H%M%SZ", gmtime(&info.st_mtime));
            fputs(pass == 0 ? "<folder name=\"" : "<file name=\"", out);
            XmlEscaped(out, entries[i]->d_name);
            if (pass == 0)
            {
                fprintf(out, "\" modified=\"%s\"/>\n", modified);
            }
            else
            {
                fprintf(out, "\" size=\"%lld\" modified=\"%s\"/>\n", (long long)info.st_size, modified);
            }
        }
    }
    fputs("</folder-listing>\n", out);
    fclose(out);
    FreeEntries(entries, count);
    OBEXResponse *response = NewResponse(OBEX_SUCCESS);
    AddBodyHeader(response, HEADER_END_OF_BODY, listing, length);
    sprintf(outcome, "folder listing of /%s, %zu bytes", session.folder[0] != 0 ? session.folder + 1 : "", length);
    free(listing);
    return response;
}

static void EndTransfers(void)
{
    if (session.get != NULL)
    {
        fclose(session.get);
        session.get = NULL;
    }
    if (session.put != NULL)
    {
        fclose(session.put);
        session.put = NULL;
        unlink(session.putPath);
    }
}

/* The next part of the file under way: as much as the session's packet size lets through */
static OBEXResponse *NextBody(int first, char *outcome)
{
    uint8_t buffer[SERVER_MAX_PACKET_SIZE];
    size_t room = session.packetSize - 3 - 3 - (first ? 5 : 0);
    size_t length = fread(buffer, 1, room, session.get);
    int last = feof(session.get) || ftell(session.get) >= (long)session.getLength;
    OBEXResponse *response = NewResponse(last ? OBEX_SUCCESS : OBEX_CONTINUE);
    if (first)
    {
        AddLengthHeader(response, session.getLength);
    }
    AddBodyHeader(response, last ? HEADER_END_OF_BODY : HEADER_BODY, buffer, length);
    sprintf(outcome, "%s, %ld of %u bytes", last ? "success" : "continue", ftell(session.get), session.getLength);
    if (last)
    {
        fclose(session.get);
        session.get = NULL;
    }
    return response;
}

static OBEXResponse *Answer(Request *request, char *outcome)
{
    char path[PATH_MAX + NAME_MAX];
    char folder[PATH_MAX + 8];
    struct stat info;
    CurrentFolder(folder, sizeof(folder));
    snprintf(path, sizeof(path), "%s/%s", folder, request->name != NULL ? request->name : "");
    switch (request->operation)
    {
        case SET_PATH:
            if ((request->flags & 1) != 0)
            {
                char *slash = strrchr(session.folder, '/');
                if (slash == NULL)
                {
                    strcpy(outcome, "not found, already at the root");
                    return NewResponse(OBEX_NOT_FOUND);
                }
                *slash = 0;
            }
            else if (request->name == NULL || request->name[0] == 0)
            {
                session.folder[0] = 0;
            }
            else
            {
                if (stat(path, &info) != 0 || !S_ISDIR(info.st_mode))
                {
                    strcpy(outcome, "not found");
                    return NewResponse(OBEX_NOT_FOUND);
                }
                snprintf(session.folder + strlen(session.folder), sizeof(session.folder) - strlen(session.folder), "/%s", request->name);
            }
            sprintf(outcome, "success, in /%s", session.folder[0] != 0 ? session.folder + 1 : "");
            return NewResponse(OBEX_SUCCESS);

        case GET:
            if (request->type != NULL && strcmp(request->type, "x-obex/folder-listing") == 0)
            {
                return FolderListing(outcome);
            }
            if (request->name == NULL)
            {
                if (session.get == NULL)
                {
                    strcpy(outcome, "bad request, no GET under way");
                    return NewResponse(OBEX_BAD_REQUEST);
                }
                return NextBody(0, outcome);
            }
            EndTransfers();
            if (stat(path, &info) != 0 || !S_ISREG(info.st_mode) || (session.get = fopen(path, "rb")) == NULL)
            {
                strcpy(outcome, "not found");
                return NewResponse(OBEX_NOT_FOUND);
            }
            session.getLength = info.st_size;
            return NextBody(1, outcome);

        case PUT:
            if (request->name != NULL && request->data == NULL)
            {
                if (unlink(path) != 0)
                {
                    strcpy(outcome, errno == ENOENT ? "not found" : "forbidden");
                    return NewResponse(errno == ENOENT ? OBEX_NOT_FOUND : OBEX_FORBIDDEN);
                }
                strcpy(outcome, "success, deleted");
                return NewResponse(OBEX_SUCCESS);
            }
            if (request->name != NULL)
            {
                EndTransfers();
                snprintf(session.putPath, sizeof(session.putPath), "%s", path);
                if ((session.put = fopen(session.putPath, "wb")) == NULL)
                {
                    strcpy(outcome, "forbidden");
                    return NewResponse(OBEX_FORBIDDEN);
                }
            }
            else if (session.put == NULL)
            {
                strcpy(outcome, "bad request, no PUT under way");
                return NewResponse(OBEX_BAD_REQUEST);
            }
            fwrite(request->data, 1, request->dataLength, session.put);
            sprintf(outcome, "%s, %ld bytes in %s", request->lastPacket ? "success" : "continue", ftell(session.put), session.putPath);
            if (request->lastPacket)
            {
                fclose(session.put);
                session.put = NULL;
                return NewResponse(OBEX_SUCCESS);
            }
            return NewResponse(OBEX_CONTINUE);

        case ABORT:
            EndTransfers();
            strcpy(outcome, "success, transfer dropped");
            return NewResponse(OBEX_SUCCESS);

        default:
            EndTransfers();
            session.id = 0;
            strcpy(outcome, "disconnected");
            return NULL;
    }
}

static const char *operationNames[] = { "SetPathFTP", "GetFTP", "PutFTP", "AbortFTP", "DisconnectFTP" };

/* The worker ends once it has been idle for a while, so that a thread that has called into the
   program does not keep it from ending; the next request starts another. */
static void *Worker(void *unused)
{
    (void)unused;
    for (;;)
    {
        char outcome[3 * PATH_MAX];
        OBEXResponse *response = NULL;
        struct timespec idleUntil;
        clock_gettime(CLOCK_REALTIME, &idleUntil);
        idleUntil.tv_sec += 1;
        pthread_mutex_lock(&queueLock);
        while (queueHead == NULL)
        {
            if (pthread_cond_timedwait(&queueSignal, &queueLock, &idleUntil) == ETIMEDOUT && queueHead == NULL)
            {
                workerRunning = 0;
                pthread_mutex_unlock(&queueLock);
                return NULL;
            }
        }
        Request *request = queueHead;
        queueHead = request->next;
        if (queueHead == NULL)
        {
            queueTail = NULL;
        }
        pthread_mutex_unlock(&queueLock);

        usleep(ANSWER_PAUSE_MICROSECONDS);
        if (request->connectionId != session.id || session.id == 0)
        {
            strcpy(outcome, "dropped, no such connection");
        }
        else
        {
            response = Answer(request, outcome);
        }
        if (response != NULL)
        {
            if (responseHandler != NULL)
            {
                responseHandler(0, response);
            }
            FreeResponse(response);
        }
        /* printed once the handler is done with the answer */
        fprintf(stderr, "BluStackDll: %s(%u, %s%s%s): %s\n", operationNames[request->operation], request->connectionId,
                request->name != NULL ? request->name : "", request->type != NULL ? " " : "", request->type != NULL ? request->type : "", outcome);
        free(request->name);
        free(request->type);
        free(request->data);
        free(request);
    }
    return NULL;
}

static Request *NewRequest(Operation operation, uint32_t connectionId, const char *name, const char *type)
{
    Request *request = calloc(1, sizeof(Request));
    request->operation = operation;
    request->connectionId = connectionId;
    request->name = name != NULL ? strdup(name) : NULL;
    request->type = type != NULL ? strdup(type) : NULL;
    return request;
}

static int32_t Enqueue(Request *request)
{
    pthread_mutex_lock(&queueLock);
    if (!workerRunning)
    {
        pthread_t thread;
        workerRunning = 1;
        pthread_create(&thread, NULL, Worker, NULL);
        pthread_detach(thread);
    }
    if (queueTail != NULL)
    {
        queueTail->next = request;
    }
    else
    {
        queueHead = request;
    }
    queueTail = request;
    pthread_cond_signal(&queueSignal);
    pthread_mutex_unlock(&queueLock);
    return 0;
}

int32_t RegisterOBEXResponseHandler(OBEXResponseHandler handler)
{
    responseHandler = handler;
    fprintf(stderr, "BluStackDll: RegisterOBEXResponseHandler: registered\n");
    return 0;
}

int32_t InitFTPPConn(const uint8_t *bdaddr, uint16_t maxPckSize)
{
    Device device;
    char address[18];
    char root[PATH_MAX + 8];
    struct stat info;
    AddressString(bdaddr, address);
    usleep(300 * 1000);
    if (FindDevice(bdaddr, &device) != 0)
    {
        fprintf(stderr, "BluStackDll: InitFTPPConn(%s, %u): no answer\n", address, maxPckSize);
        return -1;
    }
    snprintf(root, sizeof(root), "%s/ftp", device.folder);
    if (stat(root, &info) != 0 || !S_ISDIR(info.st_mode))
    {
        fprintf(stderr, "BluStackDll: InitFTPPConn(%s, %u): refused, no folder-browsing server\n", address, maxPckSize);
        return -1;
    }
    pthread_mutex_lock(&queueLock);
    EndTransfers();
    session.device = device;
    session.id = ++lastConnectionId;
    session.packetSize = maxPckSize < SERVER_MAX_PACKET_SIZE ? maxPckSize : SERVER_MAX_PACKET_SIZE;
    session.folder[0] = 0;
    pthread_mutex_unlock(&queueLock);
    fprintf(stderr, "BluStackDll: InitFTPPConn(%s, %u): connection %u, packet size %u\n", address, maxPckSize, session.id, session.packetSize);
    return session.id;
}

int32_t GetObexSessionFTP(const uint8_t *bdaddr, ObexSession *obexSession)
{
    char address[18];
    AddressString(bdaddr, address);
    if (session.id == 0 || memcmp(session.device.bdaddr, bdaddr, 6) != 0)
    {
        fprintf(stderr, "BluStackDll: GetObexSessionFTP(%s): no session\n", address);
        return 0;
    }
    obexSession->DLCI = 2;
    memcpy(obexSession->BDADDR, bdaddr, 6);
    obexSession->Version = 0x10;
    obexSession->Flags = 0;
    obexSession->MaxObexPacketSize = session.packetSize;
    memcpy(obexSession->Target, ftpTarget, 16);
    obexSession->ConnectionId = session.id;
    obexSession->Status = 0;
    fprintf(stderr, "BluStackDll: GetObexSessionFTP(%s): connection %u, packet size %u\n", address, session.id, session.packetSize);
    return 1;
}

int32_t SetPathFTP(const uint8_t *bdaddr, uint32_t connectionId, uint8_t flags, const char *path)
{
    Request *request = NewRequest(SET_PATH, connectionId, path, NULL);
    (void)bdaddr;
    request->flags = flags;
    return Enqueue(request);
}

int32_t GetFTP(const uint8_t *bdaddr, uint32_t connectionId, const char *name, const char *type)
{
    (void)bdaddr;
    return Enqueue(NewRequest(GET, connectionId, name, type));
}

/* Name and data: a new file; more data with no name; name and no data: delete */
int32_t PutFTP(const uint8_t *bdaddr, uint32_t connectionId, uint32_t length, const char *name, const uint8_t *data, uint16_t dataLength, uint8_t lastPacket)
{
    Request *request = NewRequest(PUT, connectionId, name, NULL);
    (void)bdaddr;
    (void)length;
    if (data != NULL)
    {
        request->data = malloc(dataLength + 1);
        memcpy(request->data, data, dataLength);
    }
    request->dataLength = dataLength;
    request->lastPacket = lastPacket;
    return Enqueue(request);
}

int32_t AbortFTP(const uint8_t *bdaddr, uint32_t connectionId)
{
    (void)bdaddr;
    return Enqueue(NewRequest(ABORT, connectionId, NULL, NULL));
}

int32_t DisconnectFTP(const uint8_t *bdaddr, uint32_t connectionId)
{
    (void)bdaddr;
    return Enqueue(NewRequest(DISCONNECT, connectionId, NULL, NULL));
}
