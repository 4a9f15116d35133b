/*
 * Stand-in for BluStackDll, the native BluStack Bluetooth stack, which cannot be had here.
 * Built with gcc as libBluStackDll.so; Mono finds it for the forms' DllImport("BluStackDll.dll").
 * It keeps the local radio's state, and plays the remote devices from a folder world: the folder
 * named by BLUSTACK_DEVICES holds one sub-folder per device, with its `device` file (address,
 * class, name), its `card.vcf`, an `inbox/` for pushed objects and, for a folder-browsing server,
 * an `ftp/` root. Received business cards go to the folder named by BLUSTACK_SHARE, which holds
 * this machine's own card, `own.vcf`. Every call prints one line on standard error: the call and
 * its outcome.
 */
#include <dirent.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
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

static int32_t SetDiscoverability(const char *call, int mode)
{
    discoverability = mode;
    fprintf(stderr, "BluStackDll: %s: %s\n", call, discoverabilityNames[discoverability]);
    return 0;
}

int32_t DeviceNonDiscoverable(void)
{
    return SetDiscoverability("DeviceNonDiscoverable", 0);
}

int32_t DeviceLimitedDiscoverable(void)
{
    return SetDiscoverability("DeviceLimitedDiscoverable", 1);
}

int32_t DeviceGeneralDiscoverable(void)
{
    return SetDiscoverability("DeviceGeneralDiscoverable", 2);
}

int32_t DeviceConnectable(void)
{
    connectable = 1;
    fprintf(stderr, "BluStackDll: DeviceConnectable: connectable\n");
    return 0;
}

int32_t DeviceNonConnectable(void)
{
    connectable = 0;
    fprintf(stderr, "BluStackDll: DeviceNonConnectable: non connectable\n");
    return 0;
}

int32_t DevicePairable(void)
{
    pairable = 1;
    fprintf(stderr, "BluStackDll: DevicePairable: pairable\n");
    return 0;
}

int32_t DeviceNonPairable(void)
{
    pairable = 0;
    fprintf(stderr, "BluStackDll: DeviceNonPairable: non pairable\n");
    return 0;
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
        free(entries[i]);
    }
    if (entryCount >= 0)
    {
        free(entries);
    }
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

/* Receives the device's card.vcf into the share folder as "<name>.vcf". */
static int PullCard(const Device *device, char *target)
{
    char card[PATH_MAX + 16];
    const char *share = getenv("BLUSTACK_SHARE");
    snprintf(card, sizeof(card), "%s/card.vcf", device->folder);
    snprintf(target, PATH_MAX, "%s/%s.vcf", share != NULL ? share : ".", device->name);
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
    const char *share = getenv("BLUSTACK_SHARE");
    AddressString(bdaddr, address);
    snprintf(own, sizeof(own), "%s/own.vcf", share != NULL ? share : ".");
    if (FindDevice(bdaddr, &device) != 0 || PushToInbox(&device, own, sent) != 0 || PullCard(&device, received) != 0)
    {
        fprintf(stderr, "BluStackDll: ExchangeVCardOPP(%s): failed\n", address);
        return -1;
    }
    fprintf(stderr, "BluStackDll: ExchangeVCardOPP(%s): sent %s, received %s\n", address, sent, received);
    return 0;
}
