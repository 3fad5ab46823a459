/*
 * Stand-in for the native USB board library kasigmalib.dll (built as libkasigmalib.so, which Mono
 * loads for DllImport("kasigmalib.dll")). It simulates the boards in memory: no USB, no canned replies.
 *
 * Boards come from the environment variable KASLIB_SIM_BOARDS, read by KASLIB_Discovery:
 *   "<model>,<fw major>.<fw minor>,<name>[,<file>];<model>,..."   e.g. "4,2.3,PICCOLO;8,1.0,KRM33"
 * one entry per board (at most maxBoard), addressed 0..n-1; a board found again with the same model
 * and name keeps its memory. <file> holds the board's starting private block, as shipped (raw bytes,
 * at most 256; without it the block starts zeroed). Each board keeps its DSP parameters
 * (value, type, subtype, name), an EEPROM copy of them, its private data block and its firmware
 * version; what is set is what is read back. Calls need KASLIB_Open first; a board that is not
 * there answers KASLIB_ERROR.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define KASLIB_OK 0
#define KASLIB_ERROR 1
#define MAX_BOARDS 4
#define MAX_PARAMS 512
#define PRIV_SIZE 256

typedef struct { float value; unsigned char type, sub; char name[100]; } param_t;
typedef struct {
    unsigned char guid[8];
    char name[100];
    param_t dsp[MAX_PARAMS], eep[MAX_PARAMS];
    int used[MAX_PARAMS];
    unsigned char priv[PRIV_SIZE], eep_priv[PRIV_SIZE];
} board_t;

static board_t boards[MAX_BOARDS];
static int board_num, opened;
static void *user_control;

static board_t *board(unsigned char brd) { return opened && brd < board_num ? &boards[brd] : NULL; }

/* write != 0 marks the parameter as set (counted by KASLIB_GetParamNum). */
static param_t *param(unsigned char brd, int pid, int write)
{
    board_t *b = board(brd);
    if (!b || pid < 0 || pid >= MAX_PARAMS) return NULL;
    if (write) b->used[pid] = 1;
    return &b->dsp[pid];
}

static int readable(const char *file)
{
    FILE *f = file ? fopen(file, "rb") : NULL;
    if (!f) return 0;
    fclose(f);
    return 1;
}

int KASLIB_Open(int mode, int param_, int maxBoard) { opened = 1; return KASLIB_OK; }
int KASLIB_OpenAuto(int mode) { return KASLIB_Open(mode, 0, MAX_BOARDS); }
int KASLIB_Close(void) { opened = 0; return KASLIB_OK; }
int KASLIB_RegUserControl(void *hWnd) { user_control = hWnd; return KASLIB_OK; }

int KASLIB_Discovery(int mode, int maxBoard)
{
    const char *env = getenv("KASLIB_SIM_BOARDS");
    char spec[1024], *entry, *save = NULL;
    board_num = 0;
    if (!opened) return KASLIB_ERROR;
    if (maxBoard > MAX_BOARDS) maxBoard = MAX_BOARDS;
    strncpy(spec, env ? env : "", sizeof spec - 1);
    spec[sizeof spec - 1] = 0;
    for (entry = strtok_r(spec, ";", &save); entry && board_num < maxBoard; entry = strtok_r(NULL, ";", &save)) {
        int model = 0, major = 0, minor = 0, n = 0;
        board_t *b = &boards[board_num++];
        char *file;
        FILE *f;
        if (sscanf(entry, " %d , %d . %d , %n", &model, &major, &minor, &n) < 3) { board_num--; continue; }
        if ((file = strchr(entry + n, ','))) *file++ = 0;
        /* A board found again (same model and name) keeps its memory, firmware included. */
        if (b->guid[0] == model && !strncmp(b->name, entry + n, sizeof b->name - 1) && b->name[0]) continue;
        memset(b, 0, sizeof *b);
        b->guid[0] = (unsigned char)model;
        b->guid[1] = (unsigned char)major;
        b->guid[2] = (unsigned char)minor;
        strncpy(b->name, entry + n, sizeof b->name - 1);
        /* The block the board was shipped with, in its RAM and its EEPROM copy. */
        if (file && (f = fopen(file, "rb"))) {
            if (fread(b->priv, 1, PRIV_SIZE, f)) memcpy(b->eep_priv, b->priv, PRIV_SIZE);
            fclose(f);
        }
    }
    return KASLIB_OK;
}

int KASLIB_GetBoardNum(unsigned char *n) { *n = (unsigned char)board_num; return opened ? KASLIB_OK : KASLIB_ERROR; }

int KASLIB_GetBoardInfo(unsigned char brd, unsigned char *guid, unsigned char *name)
{
    board_t *b = board(brd);
    if (!b) return KASLIB_ERROR;
    memcpy(guid, b->guid, 8);
    strcpy((char *)name, b->name);
    return KASLIB_OK;
}

int KASLIB_GetParamNum(unsigned char brd, unsigned char dev, int *n)
{
    board_t *b = board(brd);
    int i;
    if (!b) return KASLIB_ERROR;
    for (*n = 0, i = 0; i < MAX_PARAMS; i++) *n += b->used[i];
    return KASLIB_OK;
}

int KASLIB_GetParam(unsigned char brd, unsigned char dev, unsigned char pid, float *v)
{
    param_t *p = param(brd, pid, 0);
    if (!p) return KASLIB_ERROR;
    *v = p->value;
    return KASLIB_OK;
}

int KASLIB_SetParam(unsigned char brd, unsigned char dev, unsigned char pid, float v)
{
    param_t *p = param(brd, pid, 1);
    if (!p) return KASLIB_ERROR;
    p->value = v;
    return KASLIB_OK;
}

/* The name comes as 16-bit characters (C# char*). */
int KASLIB_SetParamInfo(unsigned char brd, unsigned char dev, unsigned char pid, unsigned char type,
                        unsigned char sub, const unsigned short *name)
{
    param_t *p = param(brd, pid, 1);
    int i;
    if (!p) return KASLIB_ERROR;
    p->type = type;
    p->sub = sub;
    for (i = 0; name && name[i] && i < (int)sizeof p->name - 1; i++) p->name[i] = (char)name[i];
    p->name[i] = 0;
    return KASLIB_OK;
}

int KASLIB_GetParamInfo(unsigned char brd, unsigned char dev, unsigned char pid, unsigned char *type,
                        unsigned char *sub, unsigned char *name)
{
    param_t *p = param(brd, pid, 0);
    if (!p) return KASLIB_ERROR;
    *type = p->type;
    *sub = p->sub;
    strcpy((char *)name, p->name);
    return KASLIB_OK;
}

/* A filter spans three parameters (frequency, boost, Q/slope): all take the new type. */
int KASLIB_ChangeFilterType(unsigned char brd, unsigned char dev, unsigned char pid, unsigned char type)
{
    int i;
    if (!param(brd, pid + 2, 0)) return KASLIB_ERROR;
    for (i = 0; i < 3; i++) param(brd, pid + i, 1)->type = type;
    return KASLIB_OK;
}

int KASLIB_StoreDspParam(unsigned char brd, unsigned char dev, unsigned short addr, unsigned int size)
{
    board_t *b = board(brd);
    if (!b) return KASLIB_ERROR;
    memcpy(b->eep, b->dsp, sizeof b->eep);
    return KASLIB_OK;
}

/* The configuration is the parameter table as it stands (what a .kapm load set) and the private block. */
int KASLIB_SaveConfigToEEP(unsigned char brd, unsigned char dev)
{
    board_t *b = board(brd);
    if (!b) return KASLIB_ERROR;
    memcpy(b->eep, b->dsp, sizeof b->eep);
    memcpy(b->eep_priv, b->priv, PRIV_SIZE);
    return KASLIB_OK;
}

int KASLIB_LoadConfigFromEEP(unsigned char brd, unsigned char dev)
{
    board_t *b = board(brd);
    if (!b) return KASLIB_ERROR;
    memcpy(b->priv, b->eep_priv, PRIV_SIZE);
    return KASLIB_OK;
}

int KASLIB_RestoreDspParam(unsigned char brd, unsigned char dev, int addr, int size)
{
    board_t *b = board(brd);
    if (!b) return KASLIB_ERROR;
    memcpy(b->dsp, b->eep, sizeof b->dsp);
    return KASLIB_OK;
}

int KASLIB_ReadPrivateData(unsigned char brd, unsigned char dev, unsigned char *data, int size)
{
    board_t *b = board(brd);
    if (!b || size < 0) return KASLIB_ERROR;
    memset(data, 0, size);
    memcpy(data, b->priv, size < PRIV_SIZE ? size : PRIV_SIZE);
    return KASLIB_OK;
}

int KASLIB_WritePrivateData(unsigned char brd, unsigned char dev, const unsigned char *data, int size)
{
    board_t *b = board(brd);
    if (!b || size < 0 || size > PRIV_SIZE) return KASLIB_ERROR;
    memset(b->priv, 0, PRIV_SIZE);
    memcpy(b->priv, data, size);
    return KASLIB_OK;
}

/* fwVer is 0xMMmm (major, minor); the board reports it from then on. */
int KASLIB_FwUpdate(unsigned char brd, unsigned char dev, int fwVer, const char *file)
{
    board_t *b = board(brd);
    if (!b || !readable(file)) return KASLIB_ERROR;
    b->guid[1] = (unsigned char)(fwVer >> 8);
    b->guid[2] = (unsigned char)fwVer;
    return KASLIB_OK;
}

/* .kapm INI: [ParamNNN] sections with Type=, SubType=, Value= lines. */
int KASLIB_LoadConfigFromKapm(unsigned char brd, unsigned char dev, const char *file)
{
    FILE *f;
    char line[256];
    param_t *p = NULL;
    int id;
    if (!board(brd) || !(f = fopen(file, "r"))) return KASLIB_ERROR;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, " [Param%d]", &id) == 1) p = param(brd, id, 1);
        else if (p && !strncmp(line, "Type=", 5)) p->type = (unsigned char)atoi(line + 5);
        else if (p && !strncmp(line, "SubType=", 8)) p->sub = (unsigned char)atoi(line + 8);
        else if (p && !strncmp(line, "Value=", 6)) p->value = (float)atof(line + 6);
    }
    fclose(f);
    return KASLIB_OK;
}

int KASLIB_LoadComprCurve(unsigned char brd, unsigned char dev, unsigned char pid, const char *file)
{
    return board(brd) && readable(file) ? KASLIB_OK : KASLIB_ERROR;
}

/* The vendor's per-subtype scaling is not known here: the raw value is given plainly as a float
 * (subType and max_app_val are not used). */
int KASLIB_ConvToFloat(int subType, unsigned int app_data, float *param_value, unsigned int max_app_val)
{
    *param_value = (float)app_data;
    return KASLIB_OK;
}
