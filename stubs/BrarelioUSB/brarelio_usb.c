/*
 * Stand-in for the trainer's USB library BrarelioUSB.dll (a device), built by the build as
 * libBrarelioUSB.so; Fortius.Core.dll.config maps the DllImport name onto it for Mono.
 * It plays one interface with a brake: a serial number, brake data, a calibration that runs
 * through its states, and the memory for teams, users, programs and trips, kept in a folder.
 * Settings (environment variables):
 *   BRARELIO_STANDIN_PRODUCT   product id the interface reports (default 0x1942, the Fortius;
 *                              0x1972 is the Cosmos; 0 means no device is connected)
 *   BRARELIO_STANDIN_SERIAL    serial number of the interface (default 12345678)
 *   BRARELIO_STANDIN_DIR       folder that holds the device memory (default "trainer")
 *   BRARELIO_STANDIN_STEERING  steering value -128..127 (default 0)
 *   BRARELIO_STANDIN_CALFAIL   calibration error code to end with instead of success (e.g. -19)
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <time.h>
#include <dirent.h>
#include <sys/stat.h>

#define OK 0
#define ERR (-1)
#define INVALID_HANDLE (-5)
#define FILE_NOT_FOUND (-8)
#define END_OF_LIST (-10)
#define NO_FINDFIRST (-11)
#define FLASH_NOMEM (-13)

#define MEM_TOTAL 1044104u
#define TEAM_SIZE 20
#define TEAM_MAX 10
#define USER_SIZE 40
#define USER_MAX 100
#define PROG_SIZE 424
#define TRIPHDR_SIZE 556
#define TRIPPOINT_SIZE 6
#define TRIPPOINT_MAX 18000
#define TRIP_NAME_LEN 29
#define PROG_NAME_LEN 17

typedef struct { uint16_t year; uint8_t month, day; } date_t;
typedef struct { uint32_t sernum, version; date_t date; } verinfo_t;
typedef struct { uint16_t vendor, product; verinfo_t ver_if, ver_brake; } brakeinfo_t;
typedef struct { int16_t calib; uint8_t factor, res; uint32_t reserve; } caldata_t;
typedef struct { int status; uint16_t speed; uint8_t res[2]; } calstatus_t;
typedef struct {
	float ca, ccw, crho, crr, ceff_bike, ceff_cyclist, slope;
	int16_t air_speed; uint8_t bike_mass, cyclist_mass;
	float accel_factor; uint32_t res1, res2;
} vrparam_t;
typedef struct {
	uint32_t distance, virtual_distance;
	uint16_t virtual_speed, virtual_fast_speed, act_speed, act_power;
	int16_t act_force; uint16_t set_power; int16_t set_force;
	uint16_t status, vcc_mv;
	uint8_t cadence, heart; int8_t steering; uint8_t brake_load, brake_mode, fast_speed, speed_update, res0, res1, res2;
} actbrake_t;

static time_t cal_started = 0;
static int prog_cursor = -1, trip_cursor = -1;
static char found_names[256][64];
static int found_count = 0;

static const char *setting(const char *name, const char *dflt)
{
	const char *v = getenv(name);
	return (v && *v) ? v : dflt;
}

static unsigned product(void) { return (unsigned)strtoul(setting("BRARELIO_STANDIN_PRODUCT", "0x1942"), NULL, 0); }

static void path_of(char *out, size_t n, const char *sub, const char *name)
{
	const char *dir = setting("BRARELIO_STANDIN_DIR", "trainer");
	mkdir(dir, 0777);
	if (sub) {
		snprintf(out, n, "%s/%s", dir, sub);
		mkdir(out, 0777);
		snprintf(out, n, "%s/%s/%s", dir, sub, name);
	} else
		snprintf(out, n, "%s/%s", dir, name);
}

static long read_file(const char *sub, const char *name, void *buf, size_t size)
{
	char p[1024];
	path_of(p, sizeof p, sub, name);
	FILE *f = fopen(p, "rb");
	if (!f) return -1;
	long got = (long)fread(buf, 1, size, f);
	fclose(f);
	return got;
}

static int write_file(const char *sub, const char *name, const void *buf, size_t size)
{
	char p[1024];
	path_of(p, sizeof p, sub, name);
	FILE *f = fopen(p, "wb");
	if (!f) return ERR;
	fwrite(buf, 1, size, f);
	fclose(f);
	return OK;
}

/* A name from the caller: at most len bytes, not always terminated; file names are kept safe. */
static void file_name_of(const char *raw, size_t len, char *out)
{
	size_t i;
	for (i = 0; i < len && raw[i]; i++)
		out[i] = (raw[i] == '/' || raw[i] == '\\') ? '_' : raw[i];
	out[i] = 0;
}

/* Names of the entries in a memory folder, sorted, so find-first/next walk them in order. */
static int cmp_names(const void *a, const void *b) { return strcmp((const char *)a, (const char *)b); }
static void list_folder(const char *sub)
{
	char p[1024];
	path_of(p, sizeof p, sub, "");
	found_count = 0;
	DIR *d = opendir(p);
	if (!d) return;
	struct dirent *e;
	while ((e = readdir(d)) && found_count < 256)
		if (e->d_name[0] != '.')
			snprintf(found_names[found_count++], 64, "%.63s", e->d_name);
	closedir(d);
	qsort(found_names, found_count, 64, cmp_names);
}

static long folder_bytes(const char *sub)
{
	long total = 0;
	char p[1024];
	struct stat st;
	list_folder(sub);
	for (int i = 0; i < found_count; i++) {
		path_of(p, sizeof p, sub, found_names[i]);
		if (stat(p, &st) == 0) total += st.st_size;
	}
	return total;
}

/* The caller's name matched against the stored names: the longest stored name it begins with. */
static int find_stored(const char *sub, const char *raw, size_t max, char *out)
{
	char wanted[64];
	file_name_of(raw, max, wanted);
	list_folder(sub);
	int best = -1;
	for (int i = 0; i < found_count; i++) {
		size_t l = strlen(found_names[i]);
		if (strncmp(wanted, found_names[i], l) == 0 && (best < 0 || l > strlen(found_names[best])))
			best = i;
	}
	if (best < 0) return 0;
	strcpy(out, found_names[best]);
	return 1;
}

int BrarelioUSB_GetDllVersion(uint8_t *ver) { *ver = 1; return OK; }

int BrarelioUSB_AllocBrake(uint16_t vendor, uint16_t prod, uint32_t sernum)
{
	(void)vendor; (void)prod; (void)sernum;
	return product() ? 1 : -2;
}

int BrarelioUSB_FreeBrake(int h) { return h == 1 ? OK : INVALID_HANDLE; }

int BrarelioUSB_GetVRParamDefault(vrparam_t *p)
{
	memset(p, 0, sizeof *p);
	p->ca = 0.5f; p->ccw = 0.9f; p->crho = 1.225f; p->crr = 0.004f;
	p->ceff_bike = 1.0f; p->ceff_cyclist = 0.25f;
	p->bike_mass = 10; p->cyclist_mass = 75; p->accel_factor = 1.0f;
	return OK;
}

int BrarelioUSB_SetBrakeOff(int h) { return h == 1 ? OK : INVALID_HANDLE; }

int BrarelioUSB_GetBrakeData(int h, actbrake_t *d)
{
	if (h != 1) return INVALID_HANDLE;
	memset(d, 0, sizeof *d);
	d->status = 0x0001 | 0x1000; /* brake detected, steering attached */
	d->vcc_mv = 12000;
	d->steering = (int8_t)atoi(setting("BRARELIO_STANDIN_STEERING", "0"));
	return OK;
}

int BrarelioUSB_GetBrakeInfo(int h, brakeinfo_t *i)
{
	if (h != 1) return INVALID_HANDLE;
	memset(i, 0, sizeof *i);
	i->vendor = 0x3561;
	i->product = (uint16_t)product();
	i->ver_if.sernum = (uint32_t)strtoul(setting("BRARELIO_STANDIN_SERIAL", "12345678"), NULL, 0);
	i->ver_if.version = 0x0100;
	i->ver_if.date.year = 2008; i->ver_if.date.month = 1; i->ver_if.date.day = 1;
	i->ver_brake = i->ver_if;
	return OK;
}

int BrarelioUSB_GetMemFree(int h, uint32_t *free_bytes)
{
	if (h != 1) return INVALID_HANDLE;
	long used = folder_bytes("programs") + folder_bytes("trips");
	char buf[USER_SIZE * USER_MAX];
	used += read_file(NULL, "users.bin", buf, sizeof buf) > 0 ? sizeof buf : 0;
	*free_bytes = used >= (long)MEM_TOTAL ? 0 : MEM_TOTAL - (uint32_t)used;
	return OK;
}

int BrarelioUSB_GetCalData(int h, caldata_t *c)
{
	if (h != 1) return INVALID_HANDLE;
	if (read_file(NULL, "calibration.bin", c, sizeof *c) != (long)sizeof *c) {
		memset(c, 0, sizeof *c);
		c->factor = 100;
	}
	return OK;
}

int BrarelioUSB_SetCalData(int h, caldata_t *c)
{
	if (h != 1) return INVALID_HANDLE;
	return write_file(NULL, "calibration.bin", c, sizeof *c);
}

int BrarelioUSB_StartCal(int h)
{
	if (h != 1) return INVALID_HANDLE;
	cal_started = time(NULL);
	return OK;
}

/* One second a state: wait for stop, accelerate, kick, stop pedalling, in progress, then the result. */
int BrarelioUSB_GetCalStatus(int h, calstatus_t *s)
{
	memset(s, 0, sizeof *s);
	if (h != 1 || cal_started == 0) return 0;
	long t = (long)(time(NULL) - cal_started);
	int state = t < 1 ? 1 : t < 2 ? 2 : t < 3 ? 3 : t < 4 ? 4 : t < 5 ? 5 : 6;
	s->speed = state == 2 ? 300 : state == 3 ? 400 : state == 5 ? 250 : 0;
	if (state == 6) {
		int fail = atoi(setting("BRARELIO_STANDIN_CALFAIL", "0"));
		if (fail < 0) state = fail;
		else {
			caldata_t c;
			BrarelioUSB_GetCalData(h, &c);
			c.calib = 1040;
			BrarelioUSB_SetCalData(h, &c);
		}
	}
	s->status = state;
	return state;
}

static int read_table(int h, const char *file, void *table, size_t size)
{
	if (h != 1) return INVALID_HANDLE;
	if (read_file(NULL, file, table, size) != (long)size) memset(table, 0, size);
	return OK;
}

static int write_table(int h, const char *file, const void *table, size_t size)
{
	if (h != 1) return INVALID_HANDLE;
	return write_file(NULL, file, table, size);
}

int BrarelioUSB_TeamReadAll(int h, void *teams) { return read_table(h, "teams.bin", teams, TEAM_SIZE * TEAM_MAX); }
int BrarelioUSB_TeamWriteAll(int h, void *teams) { return write_table(h, "teams.bin", teams, TEAM_SIZE * TEAM_MAX); }
int BrarelioUSB_UserReadAll(int h, void *users) { return read_table(h, "users.bin", users, USER_SIZE * USER_MAX); }
int BrarelioUSB_UserWriteAll(int h, void *users) { return write_table(h, "users.bin", users, USER_SIZE * USER_MAX); }

static int find_next(int h, const char *sub, int *cursor, void *out, size_t size)
{
	if (h != 1) return INVALID_HANDLE;
	if (*cursor < 0) return NO_FINDFIRST;
	list_folder(sub);
	if (*cursor >= found_count) return END_OF_LIST;
	memset(out, 0, size);
	read_file(sub, found_names[(*cursor)++], out, size);
	return OK;
}

int BrarelioUSB_ProgFindFirst(int h, void *prog) { prog_cursor = 0; return find_next(h, "programs", &prog_cursor, prog, PROG_SIZE); }
int BrarelioUSB_ProgFindNext(int h, void *prog) { return find_next(h, "programs", &prog_cursor, prog, PROG_SIZE); }
int BrarelioUSB_ProgFindClose(int h) { prog_cursor = -1; return h == 1 ? OK : INVALID_HANDLE; }

int BrarelioUSB_ProgWrite(int h, const char *prog)
{
	char name[64];
	if (h != 1) return INVALID_HANDLE;
	file_name_of(prog, PROG_NAME_LEN, name);
	if (!*name) return ERR;
	uint32_t free_bytes;
	BrarelioUSB_GetMemFree(h, &free_bytes);
	if (free_bytes < PROG_SIZE) return FLASH_NOMEM;
	return write_file("programs", name, prog, PROG_SIZE);
}

static int erase(int h, const char *sub, const char *raw, size_t max)
{
	char name[64], p[1024];
	if (h != 1) return INVALID_HANDLE;
	if (!find_stored(sub, raw, max, name)) return FILE_NOT_FOUND;
	path_of(p, sizeof p, sub, name);
	return remove(p) == 0 ? OK : ERR;
}

int BrarelioUSB_ProgErase(int h, const char *name) { return erase(h, "programs", name, PROG_NAME_LEN); }

int BrarelioUSB_TripFindFirst(int h, void *hdr) { trip_cursor = 0; return find_next(h, "trips", &trip_cursor, hdr, TRIPHDR_SIZE); }
int BrarelioUSB_TripFindNext(int h, void *hdr) { return find_next(h, "trips", &trip_cursor, hdr, TRIPHDR_SIZE); }
int BrarelioUSB_TripFindClose(int h) { trip_cursor = -1; return h == 1 ? OK : INVALID_HANDLE; }

/* A trip is kept as its header and the points it holds (uiNumTripPoints at offset 40). */
int BrarelioUSB_TripWrite(int h, const char *trip)
{
	char name[64];
	uint16_t points;
	if (h != 1) return INVALID_HANDLE;
	file_name_of(trip, TRIP_NAME_LEN, name);
	if (!*name) return ERR;
	memcpy(&points, trip + 40, 2);
	if (points > TRIPPOINT_MAX) points = TRIPPOINT_MAX;
	size_t size = TRIPHDR_SIZE + (size_t)points * TRIPPOINT_SIZE;
	uint32_t free_bytes;
	BrarelioUSB_GetMemFree(h, &free_bytes);
	if (free_bytes < size) return FLASH_NOMEM;
	return write_file("trips", name, trip, size);
}

int BrarelioUSB_TripRead(int h, const char *raw, void *trip)
{
	char name[64];
	if (h != 1) return INVALID_HANDLE;
	if (!find_stored("trips", raw, TRIP_NAME_LEN, name)) return FILE_NOT_FOUND;
	memset(trip, 0, TRIPHDR_SIZE + TRIPPOINT_SIZE * TRIPPOINT_MAX);
	return read_file("trips", name, trip, TRIPHDR_SIZE + TRIPPOINT_SIZE * TRIPPOINT_MAX) > 0 ? OK : ERR;
}

int BrarelioUSB_TripErase(int h, const char *name) { return erase(h, "trips", name, TRIP_NAME_LEN); }
