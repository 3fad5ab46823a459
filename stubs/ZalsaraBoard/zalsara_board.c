/*
 * Simulated Zalsara board (stand-in for the BRD28K-family boards on the serial line).
 * Written from the frame format only:  02 | board | group | lenH lenL | cmd | data | XOR | 04,
 * len = 1 + data bytes, XOR over board..last data byte, 16-bit values and floats big-endian.
 * It opens one end of a serial line (e.g. a socat pty) and answers the frames addressed to
 * the boards given on the command line, from the state it keeps: what is written is read back.
 *
 * usage: zalsara_board <tty> <id>:<type>:<name>:<serial>[:<mcu major>.<minor>:<dsp major>.<minor>] [...]
 * (firmware versions default to MCU 1.4, DSP 2.5)
 */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

#define MAX_BOARDS 8
#define PRESETS 32
#define FACTORY_SLOTS 16
#define FLASH_AREAS 256
#define FLASH_AREA_SIZE 6144

struct board {
    int id;
    unsigned char eep[0x10000], eep2[0x10000];
    unsigned char mcu[2], dsp[2][256][4], info[2][256][2];
    char preset_name[PRESETS][49];
    unsigned char preset_valid[PRESETS], preset_dsp[PRESETS][2][256][4];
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

static void handle(struct board *b, int group, int cmd, unsigned char *d, int n)
{
    unsigned char out[1024];
    int a, i, dsp = group == 0x87 ? 0 : 1, slot;

    switch (group) {
    case 0x80: /* micro */
        switch (cmd) {
        case 0x80: reply(b->id, group, cmd, b->mcu, 2); return;
        case 0x95: a = d[0] % PRESETS; i = strlen(b->preset_name[a]); memcpy(out, b->preset_name[a], i + 1); reply(b->id, group, cmd, out, i + 1); return;
        case 0x92: a = d[0] % PRESETS; if (b->preset_valid[a]) memcpy(b->dsp, b->preset_dsp[a], sizeof b->dsp);
            out[0] = b->preset_valid[a] ? 0 : 1; reply(b->id, group, cmd, out, 1); return;
        case 0x93: a = d[0] % PRESETS; snprintf(b->preset_name[a], 49, "%.*s", n - 2, (char *)d + 1);
            memcpy(b->preset_dsp[a], b->dsp, sizeof b->dsp); b->preset_valid[a] = 1; status(b, group, cmd); return;
        case 0x98: out[0] = b->changed; b->changed = 0; reply(b->id, group, cmd, out, 1); return;
        case 0x96: out[0] = b->preset_valid[d[0] % PRESETS]; reply(b->id, group, cmd, out, 1); return;
        case 0x97: b->preset_valid[d[0] % PRESETS] = d[1]; status(b, group, cmd); return;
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

    if (argc < 3) { fprintf(stderr, "usage: %s <tty> <id>:<type>:<name>:<serial>[:<mcu>:<dsp>] ...\n", argv[0]); return 2; }
    fd = open(argv[1], O_RDWR | O_NOCTTY);
    if (fd < 0) { perror(argv[1]); return 1; }
    tcgetattr(fd, &t); cfmakeraw(&t); tcsetattr(fd, TCSANOW, &t);

    for (i = 2; i < argc && nboards < MAX_BOARDS; i++) {
        struct board *b = &boards[nboards++];
        char name[64] = "", serial[16] = "";
        int type = 0, j, mcu_major = 1, mcu_minor = 4, dsp_major = 2, dsp_minor = 5;
        sscanf(argv[i], "%d:%d:%47[^:]:%10[^:]:%d.%d:%d.%d", &b->id, &type, name, serial,
               &mcu_major, &mcu_minor, &dsp_major, &dsp_minor);
        memcpy(b->eep + 0x4007, name, strlen(name));   /* header: name at 7..54 */
        b->eep[0x4038] = type;                           /* device type */
        b->eep[0x4039] = dsp_major; b->eep[0x403A] = dsp_minor; /* DSP firmware */
        b->mcu[0] = mcu_major; b->mcu[1] = mcu_minor;    /* MCU firmware */
        memcpy(b->eep + 0x6000, serial, strlen(serial)); /* serial number, NUL-terminated */
        for (j = 0; j < PRESETS; j++) snprintf(b->preset_name[j], 49, "Preset %d", j);
        b->preset_valid[0] = 1;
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
