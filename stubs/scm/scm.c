/* Stand-in for the service control manager part of advapi32.dll (OpenSCManager, OpenService,
 * CreateService, DeleteService, QueryServiceStatus, StartService, ControlService,
 * CloseServiceHandle) and its audit policy query (AuditQuerySystemPolicy, AuditFree), which answers
 * from the file auditpol in the same folder that the AUDITPOL stand-in (stubs/bin) writes. The service table is a folder ($VALVOLIX_SCM_DIR, default "scm" in the
 * current folder) with one file per service, named after it, whose first line is its state
 * (1 stopped, 4 running) and whose second line is its executable. Starting and stopping change
 * the recorded state only; no program is run. Mapped to advapi32.dll by VALVOLIXCommon.dll.config. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_EXISTS 1073
#define SERVICE_CONTROL_STOP 1
#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4

typedef struct {
    int type, state, controls, exit_code, specific_exit_code, check_point, wait_hint;
} service_status;

typedef struct {
    char path[4096];
} service_handle;

static const char *table_dir(void) {
    const char *dir = getenv("VALVOLIX_SCM_DIR");
    return dir && *dir ? dir : "scm";
}

static void service_path(char *out, size_t size, const char *name) {
    snprintf(out, size, "%s/%s", table_dir(), name);
}

static int read_state(const char *path) {
    FILE *f = fopen(path, "r");
    int state = 0;
    if (!f) return 0;
    if (fscanf(f, "%d", &state) != 1) state = 0;
    fclose(f);
    return state;
}

/* Rewrites the first line, keeping the rest of the file. */
static int write_state(const char *path, int state) {
    char rest[4096] = "";
    FILE *f = fopen(path, "r");
    if (f) {
        char first[64];
        if (fgets(first, sizeof first, f)) {
            size_t n = fread(rest, 1, sizeof rest - 1, f);
            rest[n] = 0;
        }
        fclose(f);
    }
    f = fopen(path, "w");
    if (!f) return 0;
    fprintf(f, "%d\n%s", state, rest);
    fclose(f);
    return 1;
}

void *OpenSCManager(const char *machine, const char *database, int access) {
    (void)machine; (void)database; (void)access;
    mkdir(table_dir(), 0755);
    return (void *)1;
}

void *OpenService(void *manager, const char *name, int access) {
    service_handle *h;
    struct stat st;
    (void)manager; (void)access;
    h = calloc(1, sizeof *h);
    service_path(h->path, sizeof h->path, name);
    if (stat(h->path, &st) != 0) {
        free(h);
        errno = ERROR_SERVICE_DOES_NOT_EXIST;
        return NULL;
    }
    return h;
}

void *CreateService(void *manager, const char *name, const char *display, int access, int type,
                    int start, int error, const char *binary, const char *group, void *tag,
                    const char *dependencies, const char *account, const char *password) {
    service_handle *h;
    struct stat st;
    FILE *f;
    (void)manager; (void)display; (void)access; (void)type; (void)start; (void)error;
    (void)group; (void)tag; (void)dependencies; (void)account; (void)password;
    h = calloc(1, sizeof *h);
    service_path(h->path, sizeof h->path, name);
    if (stat(h->path, &st) == 0 || !(f = fopen(h->path, "w"))) {
        free(h);
        errno = ERROR_SERVICE_EXISTS;
        return NULL;
    }
    fprintf(f, "%d\n%s\n", SERVICE_STOPPED, binary ? binary : "");
    fclose(f);
    return h;
}

int DeleteService(void *service) {
    return unlink(((service_handle *)service)->path) == 0;
}

int QueryServiceStatus(void *service, service_status *status) {
    memset(status, 0, sizeof *status);
    status->type = 0x10;
    status->state = read_state(((service_handle *)service)->path);
    return status->state != 0;
}

int StartService(void *service, int argc, const char **argv) {
    (void)argc; (void)argv;
    return write_state(((service_handle *)service)->path, SERVICE_RUNNING);
}

int ControlService(void *service, int control, service_status *status) {
    if (control == SERVICE_CONTROL_STOP && !write_state(((service_handle *)service)->path, SERVICE_STOPPED)) return 0;
    return QueryServiceStatus(service, status);
}

int CloseServiceHandle(void *handle) {
    if (handle != (void *)1) free(handle);
    return 1;
}

typedef struct {
    unsigned char subcategory[16];
    unsigned int auditing_information;
    unsigned char category[16];
} audit_policy_information;

/* A GUID as text, e.g. {0CCE923F-69AE-11D9-BED3-505054503030}. */
static void guid_text(const unsigned char *g, char *out) {
    sprintf(out, "{%02X%02X%02X%02X-%02X%02X-%02X%02X-%02X%02X-%02X%02X%02X%02X%02X%02X}",
            g[3], g[2], g[1], g[0], g[5], g[4], g[7], g[6],
            g[8], g[9], g[10], g[11], g[12], g[13], g[14], g[15]);
}

/* Success is bit 1 and failure bit 2; a subcategory AUDITPOL never set has neither. */
static unsigned int recorded_policy(const char *guid) {
    char path[4096], line[256], id[64];
    int success, failure;
    unsigned int result = 0;
    FILE *f;
    snprintf(path, sizeof path, "%s/auditpol", table_dir());
    if (!(f = fopen(path, "r"))) return 0;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%63s %d %d", id, &success, &failure) == 3 && strcasecmp(id, guid) == 0)
            result = (success ? 1u : 0u) | (failure ? 2u : 0u);
    }
    fclose(f);
    return result;
}

int AuditQuerySystemPolicy(const unsigned char *guids, unsigned int count, audit_policy_information **policy) {
    unsigned int i;
    char text[64];
    *policy = calloc(count ? count : 1, sizeof **policy);
    for (i = 0; i < count; i++) {
        memcpy((*policy)[i].subcategory, guids + 16 * i, 16);
        guid_text(guids + 16 * i, text);
        (*policy)[i].auditing_information = recorded_policy(text);
    }
    return 1;
}

void AuditFree(void *buffer) {
    free(buffer);
}
