/*
 * Stand-in for BluStackDll, the native BluStack Bluetooth stack, which cannot be had here.
 * Built with gcc as libBluStackDll.so; Mono finds it for the forms' DllImport("BluStackDll.dll").
 * It keeps the local radio's state and prints one line per call on standard error: the call and
 * its outcome.
 */
#include <stdint.h>
#include <stdio.h>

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
