/* Stand-in for the printer maker's cspstat.dll and the printers attached to the machine.
   The printers come from DNP_PRINTERS: one "type:status:initial:remaining:life" item per
   printer, space-separated, in port order; unset or empty means no printers. */
#include <stdio.h>
#include <stdlib.h>

enum { TYPE, STATUS, INITIAL, REMAINING, LIFE };

/* Reads the fields of the printer on the given port into v; returns 0 when there is none. */
static int printer(int port, int v[5]) {
    const char *s = getenv("DNP_PRINTERS");
    int used;
    for (int i = 0; s && sscanf(s, " %d:%d:%d:%d:%d%n", &v[0], &v[1], &v[2], &v[3], &v[4], &used) == 5; i++, s += used)
        if (i == port) return 1;
    return 0;
}

static int field(int port, int f) {
    int v[5];
    return printer(port, v) ? v[f] : -1;
}

int SetPrinterFilter(int filter) { (void)filter; return 0; }

/* The caller's buffer holds 32 two-byte entries: type, then port. */
int GetPrinterPortNum(unsigned char *data) {
    int v[5], i;
    for (i = 0; printer(i, v); i++)
        if (i < 32) { data[2 * i] = v[TYPE]; data[2 * i + 1] = i; }
    return i;
}

int GetStatus(int port) { return field(port, STATUS); }
int GetMediaCounter(int port) { return field(port, REMAINING); }
int GetInitialMediaCount(int port) { return field(port, INITIAL); }
int GetCounterL(int port) { return field(port, LIFE); }
