/* Stands in for the outside gateway library GHandle.dll, the gateway to a device that parts 002 and
   009 import. Built as bin/libGHandle.so, which Mono finds beside the importing assemblies.
   One channel leads to one simulated coupler (device type 35690): it answers its ping and keeps the
   PROFINET stations of a plain text file, named by the setting GHANDLE_STATIONS or else
   GHandleStations.txt beside this library. Scan, set name, set IP, LED and factory reset read and
   change that list; changes are written back to the file, so the next scan shows them.
   A message is laid out as the callers build it: a 24-byte header (service 0x52 at 0, error at 22),
   a 40-byte body (data length at 40, status at 48, command at 52; little-endian) and data from 64. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define COMM_BAD_CHANNEL 0xFFFFFFFFu
#define CHANNEL 1u
#define IDOK 1
#define MAX_STATIONS 127
#define NAME_LENGTH 240
#define STATUS_OK 0u
#define STATUS_IP_INVALID 0xC0140048u
#define STATUS_MASK_INVALID 0xC0140049u
#define STATUS_GATEWAY_INVALID 0xC014004Au
#define STATUS_REFUSED 0xC0140001u /* no station with that MAC address, or a name too long */

typedef struct { uint32_t ulType; uint32_t ulDataSize; void *pData; char *pszPassword; } GHGatewayParameters;
typedef struct
{
	GHGatewayParameters gpIn, gpOut;
	void *hdtUser, *hddCurrent;
	char *pszCaption;
} GHDialogParameters;
typedef struct { char *device, *project, *instance; } DevDesc;
typedef struct { int nDevices; } DevTab; /* the stand-in's device tables list no devices */
typedef struct
{
	char name[NAME_LENGTH + 1], type[NAME_LENGTH + 1];
	uint32_t ip, mask, gateway;
	unsigned int mac[6], vendor, device, role;
} Station;

static int connected, channelOpen;
static uint8_t response[1024];
static uint32_t responseLength;
static Station scanned[MAX_STATIONS];
static int scannedCount, scanNext;

static uint32_t Get32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static void Put16(uint8_t *p, unsigned int v) { p[0] = v; p[1] = v >> 8; }
static void Put32(uint8_t *p, uint32_t v) { Put16(p, v); Put16(p + 2, v >> 16); }

/* ---------- the station list and its file: name;type;ip;mask;gateway;mac;vendor;device;role ---------- */

static const char *StationsFile(char *path, size_t size)
{
	const char *setting = getenv("GHANDLE_STATIONS");
	Dl_info info;
	if (setting && *setting) return setting;
	dladdr((void *)StationsFile, &info);
	snprintf(path, size, "%s", info.dli_fname);
	char *slash = strrchr(path, '/');
	slash = slash ? slash + 1 : path;
	snprintf(slash, size - (slash - path), "GHandleStations.txt");
	return path;
}

static uint32_t ParseIp(const char *text)
{
	unsigned int a = 0, b = 0, c = 0, d = 0;
	sscanf(text, "%u.%u.%u.%u", &a, &b, &c, &d);
	return a << 24 | b << 16 | c << 8 | d;
}

static int LoadStations(Station *list)
{
	char path[4096], line[1024], *field[9], *rest;
	FILE *f = fopen(StationsFile(path, sizeof path), "r");
	int n = 0, i;
	while (f && n < MAX_STATIONS && fgets(line, sizeof line, f))
	{
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '#' || line[0] == 0) continue;
		for (i = 0, rest = line; i < 9 && rest; i++) field[i] = strsep(&rest, ";");
		if (i < 9) continue;
		Station *s = &list[n++];
		snprintf(s->name, sizeof s->name, "%s", field[0]);
		snprintf(s->type, sizeof s->type, "%s", field[1]);
		s->ip = ParseIp(field[2]);
		s->mask = ParseIp(field[3]);
		s->gateway = ParseIp(field[4]);
		sscanf(field[5], "%x-%x-%x-%x-%x-%x", &s->mac[0], &s->mac[1], &s->mac[2], &s->mac[3], &s->mac[4], &s->mac[5]);
		s->vendor = atoi(field[6]);
		s->device = atoi(field[7]);
		s->role = atoi(field[8]);
	}
	if (f) fclose(f);
	return n;
}

static void SaveStations(const Station *list, int n)
{
	char path[4096];
	FILE *f = fopen(StationsFile(path, sizeof path), "w");
	if (!f) return;
	fprintf(f, "# name;type;IP address;network mask;gateway;MAC address;vendor id;device id;role\n");
	for (const Station *s = list; s < list + n; s++)
		fprintf(f, "%s;%s;%u.%u.%u.%u;%u.%u.%u.%u;%u.%u.%u.%u;%02X-%02X-%02X-%02X-%02X-%02X;%u;%u;%u\n", s->name, s->type,
			s->ip >> 24, s->ip >> 16 & 255, s->ip >> 8 & 255, s->ip & 255,
			s->mask >> 24, s->mask >> 16 & 255, s->mask >> 8 & 255, s->mask & 255,
			s->gateway >> 24, s->gateway >> 16 & 255, s->gateway >> 8 & 255, s->gateway & 255,
			s->mac[0], s->mac[1], s->mac[2], s->mac[3], s->mac[4], s->mac[5], s->vendor, s->device, s->role);
	fclose(f);
}

static Station *FindStation(Station *list, int n, const uint8_t *mac)
{
	for (int i = 0, k; i < n; i++)
	{
		for (k = 0; k < 6 && list[i].mac[k] == mac[k]; k++);
		if (k == 6) return &list[i];
	}
	return NULL;
}

/* The IP suite a station accepts: all zero (none), or a contiguous mask, a host address in it and
   a gateway that is zero or another host of the same subnet. */
static uint32_t CheckIpSuite(uint32_t ip, uint32_t mask, uint32_t gateway)
{
	uint32_t host = ~mask;
	if (ip == 0 && mask == 0 && gateway == 0) return STATUS_OK;
	if (mask == 0 || host == 0 || (host & (host + 1)) != 0) return STATUS_MASK_INVALID;
	if (ip >> 24 == 0 || ip >> 24 == 127 || ip >> 24 >= 224 || (ip & host) == 0 || (ip & host) == host) return STATUS_IP_INVALID;
	if (gateway != 0 && ((gateway & mask) != (ip & mask) || gateway == ip || (gateway & host) == 0 || (gateway & host) == host))
		return STATUS_GATEWAY_INVALID;
	return STATUS_OK;
}

/* ---------- the coupler: one answer to each request, read by the next GHndClientRead ---------- */

static uint8_t *Answer(const uint8_t *request, uint32_t status, uint32_t cmd, uint32_t dataLength)
{
	memcpy(response, request, 64);
	memset(response + 64, 0, dataLength);
	response[22] = response[23] = 0;
	Put32(response + 40, dataLength);
	Put32(response + 48, status);
	Put32(response + 52, cmd);
	responseLength = 64 + dataLength;
	return response + 64;
}

/* A command that changes one station (MAC address at macOffset): set name 0x0C0A, set IP 0x0C0C,
   LED 0x0C0E, factory reset 0x0C86. */
static void ChangeStation(const uint8_t *request, uint32_t cmd, int macOffset)
{
	Station list[MAX_STATIONS];
	int n = LoadStations(list), nameLength = request[64];
	Station *s = FindStation(list, n, request + macOffset);
	uint32_t status = s ? STATUS_OK : STATUS_REFUSED;
	if (s && cmd == 0x0C0A)
	{
		if (nameLength > NAME_LENGTH) status = STATUS_REFUSED;
		else snprintf(s->name, sizeof s->name, "%.*s", nameLength, (const char *)request + 78);
	}
	else if (s && cmd == 0x0C0C)
	{
		status = CheckIpSuite(Get32(request + 64), Get32(request + 68), Get32(request + 72));
		if (status == STATUS_OK)
		{
			s->ip = Get32(request + 64);
			s->mask = Get32(request + 68);
			s->gateway = Get32(request + 72);
		}
	}
	else if (s && cmd == 0x0C86)
	{
		s->name[0] = 0;
		s->ip = s->mask = s->gateway = 0;
	}
	if (status == STATUS_OK && cmd != 0x0C0E) SaveStations(list, n);
	Answer(request, status, cmd + 1, 0);
}

uintptr_t GHndClientWrite(uint32_t ulChannel, const uint8_t *pbyData, uint32_t ulSize)
{
	uint32_t cmd, used = ulSize;
	if (!channelOpen || ulChannel != CHANNEL || ulSize < 64 || pbyData[0] != 0x52) return 0;
	responseLength = 0;
	cmd = Get32(pbyData + 52);
	switch (cmd)
	{
	case 0x1E10: /* ping: the coupler's address and firmware version */
		Put32(Answer(pbyData, STATUS_OK, cmd + 1, 8), 1);
		Put32(response + 68, 0x00010000);
		break;
	case 0x0C10: /* scan: the stations are then read one by one as 0x0C24 indications */
		if (ulSize < (used = 68)) return 0;
		scannedCount = LoadStations(scanned);
		scanNext = 0;
		Answer(pbyData, STATUS_OK, cmd + 1, 0);
		break;
	case 0x0C25: /* next indication, or its confirmation once all stations were read */
		if (scanNext < scannedCount)
		{
			Station *s = &scanned[scanNext++];
			size_t nameLength = strlen(s->name), typeLength = strlen(s->type);
			uint8_t *data = Answer(pbyData, STATUS_OK, 0x0C24, 28 + nameLength + typeLength);
			Put32(data, s->ip);
			Put32(data + 4, s->mask);
			Put32(data + 8, s->gateway);
			Put16(data + 12, nameLength);
			Put16(data + 14, typeLength);
			Put16(data + 16, s->vendor);
			Put16(data + 18, s->device);
			Put16(data + 20, s->role);
			for (int k = 0; k < 6; k++) data[22 + k] = s->mac[k];
			memcpy(data + 28, s->name, nameLength);
			memcpy(data + 28 + nameLength, s->type, typeLength);
		}
		else Answer(pbyData, STATUS_OK, cmd + 1, 0);
		break;
	case 0x0C0A: /* name length at 64, MAC address at 72, name from 78 */
		if (ulSize < 68 || ulSize < (used = 78 + pbyData[64])) return 0;
		ChangeStation(pbyData, cmd, 72);
		break;
	case 0x0C0C: /* IP, mask, gateway at 64, 68, 72, MAC address at 80 */
		if (ulSize < (used = 86)) return 0;
		ChangeStation(pbyData, cmd, 80);
		break;
	case 0x0C0E: /* LED on (2) or off (1) at 64, MAC address at 68 */
		if (ulSize < (used = 74)) return 0;
		ChangeStation(pbyData, cmd, 68);
		break;
	case 0x0C86: /* factory reset: MAC address at 64 */
		if (ulSize < (used = 70)) return 0;
		ChangeStation(pbyData, cmd, 64);
		break;
	default: /* start/stop communication, configuration and the rest: confirmed */
		Answer(pbyData, STATUS_OK, cmd + 1, 0);
	}
	return used;
}

uintptr_t GHndClientRead(uint32_t ulChannel, uint8_t *pbyData, uint32_t ulSize)
{
	uint32_t n = responseLength < ulSize ? responseLength : ulSize;
	if (!channelOpen || ulChannel != CHANNEL || n == 0) return 0;
	memcpy(pbyData, response, n);
	responseLength = 0;
	return n;
}

/* ---------- gateway connection and channel ---------- */

intptr_t GHndClientConnectGatewayPassword(void *hWndParent, const char *pszProject, GHGatewayParameters *pgp)
{
	connected = 1;
	return 1;
}

uint32_t GHndSymOpenChannelEx(void *hdd, uint32_t ulPLCAddress, void *hWndNotify, uint32_t uMsgNotify, uint32_t ulBufferSize)
{
	if (!connected) return COMM_BAD_CHANNEL;
	channelOpen = 1;
	responseLength = 0;
	return CHANNEL;
}

/* The messages keep the callers' byte order either way. */
intptr_t GHndSymSetMotorola(uint32_t ulChannelId, int bMotorola)
{
	return channelOpen && ulChannelId == CHANNEL;
}

intptr_t GHndSymCloseChannel(uint32_t ulChannel)
{
	if (!channelOpen || ulChannel != CHANNEL) return 0;
	channelOpen = 0;
	return 1;
}

intptr_t GHndSymLogoutResult(uint32_t ulChannel)
{
	return 1;
}

intptr_t GHndClientDisconnectGateway(void)
{
	connected = channelOpen = 0;
	return 1;
}

/* ---------- gateway parameters: saved as type, data size (4 bytes each) and the data ---------- */

intptr_t GHndClientInitGP(GHGatewayParameters *pgp)
{
	memset(pgp, 0, sizeof *pgp);
	return 1;
}

intptr_t GHndClientClearGP(GHGatewayParameters *pgp)
{
	free(pgp->pData);
	free(pgp->pszPassword);
	return GHndClientInitGP(pgp);
}

intptr_t GHndClientCopyGP(GHGatewayParameters *pgpDst, GHGatewayParameters *pgpSrc)
{
	if (pgpDst == pgpSrc) return 1;
	GHndClientClearGP(pgpDst);
	pgpDst->ulType = pgpSrc->ulType;
	pgpDst->ulDataSize = pgpSrc->pData ? pgpSrc->ulDataSize : 0;
	if (pgpDst->ulDataSize) pgpDst->pData = memcpy(malloc(pgpDst->ulDataSize), pgpSrc->pData, pgpDst->ulDataSize);
	if (pgpSrc->pszPassword) pgpDst->pszPassword = strdup(pgpSrc->pszPassword);
	return 1;
}

uint32_t GHndClientSaveGP(GHGatewayParameters *gp, uint8_t *pData)
{
	Put32(pData, gp->ulType);
	Put32(pData + 4, gp->ulDataSize);
	if (gp->ulDataSize) memcpy(pData + 8, gp->pData, gp->ulDataSize);
	return 8 + gp->ulDataSize;
}

intptr_t GHndClientLoadGP(GHGatewayParameters *pgb, const uint8_t *pData)
{
	GHndClientClearGP(pgb);
	pgb->ulType = Get32(pData);
	pgb->ulDataSize = Get32(pData + 4);
	if (pgb->ulDataSize) pgb->pData = memcpy(malloc(pgb->ulDataSize), pData + 8, pgb->ulDataSize);
	return 1;
}

static void DevDescSet(DevDesc *d, const char *device, const char *project, const char *instance);

/* The gateway dialog of the stand-in shows nothing. The gateway the user chooses is the setting
   GHANDLE_GATEWAY, "device;gateway address" (e.g. "Tcp/Ip;192.168.1.50"): the dialog returns the device as
   the description's device and instance name and the address as the gateway parameters' data (type 1).
   Without the setting it confirms the parameters it was given. */
intptr_t GHndClientParameterDialog(void *hWndParent, GHDialogParameters *parms)
{
	const char *setting = getenv("GHANDLE_GATEWAY"), *address = setting ? strchrnul(setting, ';') : NULL;
	DevDesc *current = parms->hddCurrent;
	GHndClientCopyGP(&parms->gpOut, &parms->gpIn);
	if (!setting || !*setting || !current) return IDOK;
	char *device = strndup(setting, address - setting);
	DevDescSet(current, device, current->project, device);
	free(device);
	address += *address == ';';
	free(parms->gpOut.pData);
	parms->gpOut.ulType = 1;
	parms->gpOut.ulDataSize = strlen(address);
	parms->gpOut.pData = parms->gpOut.ulDataSize ? strdup(address) : NULL;
	return IDOK;
}

/* ---------- device descriptions (device, project, instance name) and device tables ---------- */

static void DevDescSet(DevDesc *d, const char *device, const char *project, const char *instance)
{
	char *newDevice = strdup(device ? device : ""), *newProject = strdup(project ? project : ""), *newInstance = strdup(instance ? instance : "");
	free(d->device);
	free(d->project);
	free(d->instance);
	d->device = newDevice;
	d->project = newProject;
	d->instance = newInstance;
}

DevDesc *GHndDevDescCreate(const char *pszDevice, const char *pszProject, const char *pszInstance)
{
	DevDesc *d = calloc(1, sizeof *d);
	DevDescSet(d, pszDevice, pszProject, pszInstance);
	return d;
}

DevDesc *GHndDevDescDuplicate(DevDesc *hdd)
{
	return hdd ? GHndDevDescCreate(hdd->device, hdd->project, hdd->instance) : NULL;
}

intptr_t GHndDevDescAssign(DevDesc *hddDest, DevDesc *hddSrc)
{
	if (!hddDest || !hddSrc) return 0;
	DevDescSet(hddDest, hddSrc->device, hddSrc->project, hddSrc->instance);
	return 1;
}

intptr_t GHndDevDescDestroy(DevDesc *hdd)
{
	if (!hdd) return 0;
	free(hdd->device);
	free(hdd->project);
	free(hdd->instance);
	free(hdd);
	return 1;
}

const char *GHndDevDescGetName(DevDesc *hdt)
{
	return hdt ? hdt->device : "";
}

/* A fresh copy: the caller's marshaller frees it. */
char *GHndDevDescGetInstanceName(DevDesc *hdd)
{
	return strdup(hdd ? hdd->instance : "");
}

/* Saved as the three names, each ending with a zero byte. */
uint32_t GHndDevDescGetSize(DevDesc *hdd)
{
	return hdd ? strlen(hdd->device) + strlen(hdd->project) + strlen(hdd->instance) + 3 : 0;
}

uint32_t GHndDevDescSave(DevDesc *hdd, uint8_t *pData)
{
	if (!hdd) return 0;
	char *p = stpcpy((char *)pData, hdd->device) + 1;
	p = stpcpy(p, hdd->project) + 1;
	stpcpy(p, hdd->instance);
	return GHndDevDescGetSize(hdd);
}

uint32_t GHndDevDescLoad(DevDesc *hdd, const uint8_t *pData)
{
	if (!hdd) return 0;
	const char *device = (const char *)pData, *project = device + strlen(device) + 1, *instance = project + strlen(project) + 1;
	DevDescSet(hdd, device, project, instance);
	return GHndDevDescGetSize(hdd);
}

DevTab *GHndDevTabCreate(void)
{
	return calloc(1, sizeof(DevTab));
}

DevTab *GHndDevTabDuplicate(DevTab *hdt)
{
	DevTab *copy = GHndDevTabCreate();
	if (hdt) *copy = *hdt;
	return copy;
}

intptr_t GHndDevTabAssign(DevTab *hddDest, DevTab *hddSrc)
{
	if (!hddDest || !hddSrc) return 0;
	*hddDest = *hddSrc;
	return 1;
}

intptr_t GHndDevTabDestroy(DevTab *hdt)
{
	free(hdt);
	return hdt != NULL;
}
