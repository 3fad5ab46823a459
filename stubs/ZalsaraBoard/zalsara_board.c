/*
 * Simulated Zalsara board (stand-in for the BRD28K-family boards on the serial line).
 * Written from the frame format only:  02 | board | group | lenH lenL | cmd | data | XOR | 04,
 * len = 1 + data bytes, XOR over board..last data byte, 16-bit values and floats big-endian.
 * It opens one end of a serial line (e.g. a socat pty) and answers the frames addressed to
 * the boards given on the command line, from the state it keeps: what is written is read back.
 *
 * usage: zalsara_board <tty> <id>:<type>:<name>:<serial>[:<mcu major>.<minor>:<dsp major>.<minor>[:<table>]] [...]
 * (firmware versions default to MCU 1.4, DSP 2.5). <table> is a default preset XML of 006/013
 * (<type>_0.0_<version>.xml): the board starts with its parameters' info, addresses and values.
 * Preset slot s is the image in flash area 80 + s, laid out as 001's DevicePresetMarshaller does.
 */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

#define MAX_BOARDS 8
#define PRESETS 256
#define FACTORY_SLOTS 16
#define FLASH_AREAS (80 + PRESETS)
#define FLASH_AREA_SIZE 6144

struct board {
    int id;
    unsigned char eep[0x10000], eep2[0x10000];
    unsigned char mcu[2], dsp[2][256][4], info[2][256][2], addr[2][256][2];
    unsigned char preset_valid[PRESETS];
    int changed;
    unsigned char v1000_mode, v1000_preset, v1000_delay[4];
    unsigned char lcd_on, lcd_dim, lcd_reg[256][2];
    unsigned char adc[256][256][2];
    unsigned char kpot[32], thr[2], led;
    int flash_area, flash_wr, flash_rd;
    unsigned char fheader[FACTORY_SLOTS][64], fattr[FACTORY_SLOTS][64], fpayload[FACTORY_SLOTS][255];
    unsigned char fconfig[FACTORY_SLOTS][6], fpreset[FACTORY_SLOTS][384];
};

static struct board boards[MAX_BOARDS];
static int nboards;
static unsigned char flash[MAX_BOARDS][FLASH_AREAS][FLASH_AREA_SIZE];
static int fd;

static void reply(int id, int group, int cmd, const unsigned char *data, int n)
{
    unsigned char f[1100];
    int len = n + 1, i, k = 0;
    unsigned char x = 0;

    f[k++] = 0x02; f[k++] = id; f[k++] = group; f[k++] = len >> 8; f[k++] = len & 0xFF; f[k++] = cmd;
    memcpy(f + k, data, n); k += n;
    for (i = 1; i < k; i++) x ^= f[i];
    f[k++] = x; f[k++] = 0x04;
    for (i = 0; i < k;) { int w = write(fd, f + i, k - i); if (w <= 0) return; i += w; }
}

static void status(struct board *b, int group, int cmd) { unsigned char s = 0; reply(b->id, group, cmd, &s, 1); }

static void swap4(unsigned char *to, const unsigned char *from) { to[0] = from[3]; to[1] = from[2]; to[2] = from[1]; to[3] = from[0]; }

/* The image: per DSP a 64-byte header (version 1, entry count, entry bytes: little-endian; name
 * at 8) and 6-byte entries (id, address: big-endian; type, subtype) of the parameters with info,
 * then 2 x 256 values (little-endian floats), then the V1000 mode and preset. */
static void save_slot(struct board *b, int slot, const char *name)
{
    unsigned char *p = flash[b - boards][80 + slot], *h;
    int d, i, n;

    memset(p, 0xFF, FLASH_AREA_SIZE);
    for (d = 0; d < 2; d++) {
        h = p; memset(h, 0, 64); p += 64;
        for (i = n = 0; i < 256; i++)
            if (b->info[d][i][0] || b->info[d][i][1]) {
                p[0] = 0; p[1] = i; memcpy(p + 2, b->addr[d][i], 2); memcpy(p + 4, b->info[d][i], 2); p += 6; n++;
            }
        h[0] = 1; h[2] = n; h[3] = n >> 8; h[4] = n * 6; h[5] = n * 6 >> 8;
        strncpy((char *)h + 8, name, 31);
    }
    for (d = 0; d < 2; d++) for (i = 0; i < 256; i++, p += 4) swap4(p, b->dsp[d][i]);
    p[0] = b->v1000_mode; p[1] = b->v1000_preset;
}

static int load_slot(struct board *b, int slot)
{
    unsigned char *p = flash[b - boards][80 + slot];
    int d, i, k;

    for (d = k = 0; d < 2 && k <= FLASH_AREA_SIZE - 64; d++) k += 64 + 6 * (p[k + 2] | p[k + 3] << 8);
    if (!b->preset_valid[slot] || k > FLASH_AREA_SIZE - 2050) return 1;
    for (d = 0; d < 2; d++) for (i = 0; i < 256; i++, k += 4) swap4(b->dsp[d][i], p + k);
    b->v1000_mode = p[k]; b->v1000_preset = p[k + 1];
    return 0;
}

/* Reads the <dsp id="..."> lines and the parameter lines of a default preset XML. */
static void load_table(struct board *b, const char *path)
{
    char l[1024], *p;
    int d = 0, id, t, s, a;
    unsigned u;
    float v;
    FILE *f = fopen(path, "r");

    if (!f) { perror(path); exit(1); }
    while (fgets(l, sizeof l, f)) {
        if ((p = strstr(l, "<dsp id=\""))) d = atoi(p + 9) & 1;
        if ((p = strstr(l, "<parameter id=\"")) &&
            sscanf(p, "<parameter id=\"%d\"><type>%d</type><stype>%d</stype><value>%f</value><address>%d<", &id, &t, &s, &v, &a) == 5) {
            id &= 0xFF; memcpy(&u, &v, 4);
            b->info[d][id][0] = t; b->info[d][id][1] = s; b->addr[d][id][0] = a >> 8; b->addr[d][id][1] = a;
            b->dsp[d][id][0] = u >> 24; b->dsp[d][id][1] = u >> 16; b->dsp[d][id][2] = u >> 8; b->dsp[d][id][3] = u;
        }
    }
    fclose(f);
}

static void handle(struct board *b, int group, int cmd, unsigned char *d, int n)
{
    unsigned char out[1024];
    int a, i, dsp = group == 0x87 ? 0 : 1, slot;

    switch (group) {
    case 0x80: /* micro */
        switch (cmd) {
        case 0x80: reply(b->id, group, cmd, b->mcu, 2); return;
        case 0x95: a = d[0]; if (b->preset_valid[a]) snprintf((char *)out, 32, "%.31s", (char *)flash[b - boards][80 + a] + 8);
            else snprintf((char *)out, 32, "Preset %d", a);
            i = strlen((char *)out); reply(b->id, group, cmd, out, i + 1); return;
        case 0x92: out[0] = load_slot(b, d[0]); reply(b->id, group, cmd, out, 1); return;
        case 0x93: snprintf((char *)out, 32, "%.*s", n - 2, (char *)d + 1);
            save_slot(b, d[0], (char *)out); b->preset_valid[d[0]] = 1; status(b, group, cmd); return;
        case 0x98: out[0] = b->changed; b->changed = 0; reply(b->id, group, cmd, out, 1); return;
        case 0x96: out[0] = b->preset_valid[d[0]]; reply(b->id, group, cmd, out, 1); return;
        case 0x97: b->preset_valid[d[0]] = d[1]; status(b, group, cmd); return;
        case 0x83: case 0x84: return; /* reboot: no answer */
        case 0x9D: out[0] = 0; memcpy(out + 1, b->kpot, 32); reply(b->id, group, cmd, out, 33); return;
        case 0x9E: memcpy(b->kpot, d, n < 32 ? n : 32); status(b, group, cmd); return;
        case 0x9B: reply(b->id, group, cmd, b->thr, 2); return;
        case 0x9A: memcpy(b->thr, d, 2); status(b, group, cmd); return;
        case 0xA0: reply(b->id, group, cmd, &b->led, 1); return;
        case 0x9F: b->led = d[0]; status(b, group, cmd); return;
        }
        break;
    case 0x86: case 0x87: /* DSP */
        switch (cmd) {
        case 0x97: memcpy(b->dsp[dsp][d[0]], d + 1, 4); b->changed = 1; status(b, group, cmd); return;
        case 0x98: reply(b->id, group, cmd, b->dsp[dsp][d[0]], 4); return;
        case 0x96: reply(b->id, group, cmd, b->info[dsp][d[0]], 2); return;
        case 0x95: memcpy(b->info[dsp][d[0]], d + 1, 2); status(b, group, cmd); return;
        case 0x92: memset(b->dsp[dsp][d[0]], 0, 4); b->dsp[dsp][d[0]][3] = d[1]; b->changed = 1; status(b, group, cmd); return;
        }
        break;
    case 0x84: /* EEPROM */
        a = (d[1] << 8) | d[2];
        switch (cmd) {
        case 0x87: case 0x90: for (i = 0; i < d[3]; i++) out[i] = (cmd == 0x87 ? b->eep : b->eep2)[(a + i) & 0xFFFF];
            reply(b->id, group, cmd, out, d[3]); return;
        case 0x88: case 0x91: for (i = 3; i < n; i++) (cmd == 0x88 ? b->eep : b->eep2)[(a + i - 3) & 0xFFFF] = d[i];
            status(b, group, cmd); return;
        }
        break;
    case 0x8A: /* V1000 */
        switch (cmd) {
        case 0x91: reply(b->id, group, cmd, &b->v1000_mode, 1); return;
        case 0x90: b->v1000_mode = d[0]; reply(b->id, group, cmd, &b->v1000_mode, 1); return;
        case 0x94: b->v1000_preset = d[0]; status(b, group, cmd); return;
        case 0x95: reply(b->id, group, cmd, &b->v1000_preset, 1); return;
        case 0x92: memcpy(b->v1000_delay, d, 4); status(b, group, cmd); return;
        case 0x93: reply(b->id, group, cmd, b->v1000_delay, 4); return;
        }
        break;
    case 0x8B: /* flash */
        switch (cmd) {
        case 0x9B: b->flash_area = d[0]; b->flash_wr = b->flash_rd = 0; status(b, group, cmd); return;
        case 0x9A: memset(flash[b - boards][d[0]], 0xFF, FLASH_AREA_SIZE); b->flash_wr = b->flash_rd = 0; status(b, group, cmd); return;
        case 0x9C: for (i = 0; i < n && b->flash_wr < FLASH_AREA_SIZE; i++) flash[b - boards][b->flash_area][b->flash_wr++] = d[i];
            status(b, group, cmd); return;
        case 0x9D: a = FLASH_AREA_SIZE - b->flash_rd < 128 ? FLASH_AREA_SIZE - b->flash_rd : 128;
            reply(b->id, group, cmd, flash[b - boards][b->flash_area] + b->flash_rd, a); b->flash_rd += a; return;
        case 0x87: a = (d[1] << 8) | d[2]; for (i = 0; i < d[3]; i++) out[i] = flash[b - boards][b->flash_area][(a + i) % FLASH_AREA_SIZE];
            reply(b->id, group, cmd, out, d[3]); return;
        }
        break;
    case 0x81: /* LCD */
        switch (cmd) {
        case 0x90: b->lcd_on = 1; status(b, group, cmd); return;
        case 0x91: b->lcd_on = 0; status(b, group, cmd); return;
        case 0x93: b->lcd_dim = d[0]; status(b, group, cmd); return;
        case 0x82: memcpy(b->lcd_reg[d[0]], d + 1, 2); status(b, group, cmd); return;
        case 0x87: for (i = 0; i < 960; i++) out[i] = b->lcd_on ? b->lcd_reg[d[0]][i & 1] : 0; /* one row of 320 pixels */
            reply(b->id, group, cmd, out, 960); return;
        }
        break;
    case 0x8D: /* factory presets: data starts with the slot */
        slot = n > 0 ? d[0] % FACTORY_SLOTS : 0;
        out[0] = 0;
        switch (cmd) {
        case 0x90: memcpy(b->fheader[slot], d + 1, n - 1 < 64 ? n - 1 : 64); status(b, group, cmd); return;
        case 0x92: memcpy(b->fattr[slot], d + 1, n - 1 < 64 ? n - 1 : 64); status(b, group, cmd); return;
        case 0x94: memcpy(b->fpayload[slot], d + 1, n - 1 < 255 ? n - 1 : 255); status(b, group, cmd); return;
        case 0x96: memcpy(b->fpreset[slot], d + 1, n - 1 < 384 ? n - 1 : 384); status(b, group, cmd); return;
        case 0x99: memcpy(b->fconfig[slot], d + 1, n - 1 < 6 ? n - 1 : 6); status(b, group, cmd); return;
        case 0x9A: status(b, group, cmd); return;
        case 0x91: memcpy(out + 1, b->fheader[slot], 64); reply(b->id, group, cmd, out, 65); return;
        case 0x93: memcpy(out + 1, b->fattr[slot], 64); reply(b->id, group, cmd, out, 65); return;
        case 0x95: memcpy(out + 1, b->fpayload[slot], 255); reply(b->id, group, cmd, out, 256); return;
        case 0x98: memcpy(out + 1, b->fconfig[slot], 6); reply(b->id, group, cmd, out, 7); return;
        case 0x97: memcpy(out + 1, b->fpreset[slot], 384); reply(b->id, group, cmd, out, 385); return;
        case 0x9B: out[0] = FACTORY_SLOTS; reply(b->id, group, cmd, out, 1); return;
        }
        break;
    case 0x85: /* ADC */
        switch (cmd) {
        case 0x81: reply(b->id, group, cmd, b->adc[d[0]][d[1]], 2); return;
        case 0x82: memcpy(b->adc[d[0]][d[1]], d + 2, 2); status(b, group, cmd); return;
        }
        break;
    }
    out[0] = 1; /* unknown command */
    reply(b->id, group, cmd, out, 1);
}

int main(int argc, char **argv)
{
    struct termios t;
    unsigned char f[1100], c;
    int k = 0, len = 0, i;

    if (argc < 3) { fprintf(stderr, "usage: %s <tty> <id>:<type>:<name>:<serial>[:<mcu>:<dsp>[:<table>]] ...\n", argv[0]); return 2; }
    fd = open(argv[1], O_RDWR | O_NOCTTY);
    if (fd < 0) { perror(argv[1]); return 1; }
    tcgetattr(fd, &t); cfmakeraw(&t); tcsetattr(fd, TCSANOW, &t);

    for (i = 2; i < argc && nboards < MAX_BOARDS; i++) {
        struct board *b = &boards[nboards++];
        char name[64] = "", serial[16] = "", table[256] = "";
        int type = 0, mcu_major = 1, mcu_minor = 4, dsp_major = 2, dsp_minor = 5;
        sscanf(argv[i], "%d:%d:%47[^:]:%10[^:]:%d.%d:%d.%d:%255s", &b->id, &type, name, serial,
               &mcu_major, &mcu_minor, &dsp_major, &dsp_minor, table);
        memcpy(b->eep + 0x4007, name, strlen(name));   /* header: name at 7..54 */
        b->eep[0x4038] = type;                           /* device type */
        b->eep[0x4039] = dsp_major; b->eep[0x403A] = dsp_minor; /* DSP firmware */
        b->mcu[0] = mcu_major; b->mcu[1] = mcu_minor;    /* MCU firmware */
        memcpy(b->eep + 0x6000, serial, strlen(serial)); /* serial number, NUL-terminated */
        if (table[0]) load_table(b, table);
        save_slot(b, 0, "Preset 0"); b->preset_valid[0] = 1;
    }

    for (;;) {
        if (read(fd, &c, 1) != 1) return 0; /* the other end of the line is gone */
        if (k == 0 && c != 0x02) continue;
        f[k++] = c;
        if (k == 5) { len = (f[3] << 8) | f[4]; if (len < 1 || len > 1017) k = 0; }
        if (k > 5 && k == len + 7) {
            unsigned char x = 0;
            for (i = 1; i < len + 5; i++) x ^= f[i];
            if (x == f[len + 5] && f[len + 6] == 0x04)
                for (i = 0; i < nboards; i++)
                    if (boards[i].id == f[1]) handle(&boards[i], f[2], f[5], f + 6, len - 1);
            k = 0;
        }
    }
}
