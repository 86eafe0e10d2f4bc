/*
 * Stand-in for the Wonderware InTouch runtime's point-access library (ptacc.dll), which this machine
 * lacks; built as libptacc.so beside the program (wwheap.c beside this file stands in for wwheap.dll).
 * Called functions only. Tag values live in devices/intouch.txt beside this library, one tag=value a line;
 * writes update the file. A missing file is a runtime that isn't there: PtAccInit answers 0.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_POINTS 256
#define MAX_LINE 512

static char points[MAX_POINTS][MAX_LINE];
static int point_count;

static void tags_path(char *path, size_t size)
{
    Dl_info info;
    char self[MAX_LINE] = ".";
    if (dladdr((void *)tags_path, &info) && info.dli_fname)
        snprintf(self, sizeof self, "%s", info.dli_fname);
    snprintf(path, size, "%s/devices/intouch.txt", dirname(self));
}

/* Copies the value of the tag into value; 0 when the tag or the file is missing. */
static int read_tag(const char *tag, char *value, size_t size)
{
    char path[MAX_LINE], line[MAX_LINE];
    size_t len = strlen(tag);
    int found = 0;
    tags_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (!found && fgets(line, sizeof line, f)) {
        if (strncmp(line, tag, len) == 0 && line[len] == '=') {
            line[strcspn(line, "\r\n")] = 0;
            snprintf(value, size, "%s", line + len + 1);
            found = 1;
        }
    }
    fclose(f);
    return found;
}

/* Replaces the tag's line, or appends one, and writes the file back. */
static int write_tag(const char *tag, const char *value)
{
    char path[MAX_LINE], line[MAX_LINE];
    static char lines[MAX_POINTS][MAX_LINE];
    int count = 0, i;
    size_t len = strlen(tag);
    tags_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (count < MAX_POINTS - 1 && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!(strncmp(line, tag, len) == 0 && line[len] == '='))
            snprintf(lines[count++], MAX_LINE, "%s", line);
    }
    fclose(f);
    snprintf(lines[count++], MAX_LINE, "%s=%s", tag, value);
    f = fopen(path, "w");
    if (!f)
        return 0;
    for (i = 0; i < count; i++)
        fprintf(f, "%s\n", lines[i]);
    fclose(f);
    return 1;
}

static const char *point(int hPt)
{
    return hPt > 0 && hPt <= point_count ? points[hPt - 1] : "";
}

int PtAccInit(int hWnd, short nExtra)
{
    char path[MAX_LINE];
    tags_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    fclose(f);
    point_count = 0;
    return 1;
}

int PtAccShutdown(int accid)
{
    point_count = 0;
    return 1;
}

/* A handle for the point, 1-based; 0 when no more points fit. */
int PtAccActivate(int accid, const char *ptname)
{
    if (point_count == MAX_POINTS)
        return 0;
    snprintf(points[point_count++], MAX_LINE, "%s", ptname);
    return point_count;
}

int PtAccReadI(int accid, int hPt)
{
    char value[MAX_LINE];
    return read_tag(point(hPt), value, sizeof value) ? atoi(value) : 0;
}

int PtAccReadD(int accid, int hPt)
{
    return PtAccReadI(accid, hPt) != 0;
}

float PtAccReadR(int accid, int hPt)
{
    char value[MAX_LINE];
    return read_tag(point(hPt), value, sizeof value) ? strtof(value, NULL) : 0;
}

double PtAccReadA(int accid, int hPt)
{
    char value[MAX_LINE];
    return read_tag(point(hPt), value, sizeof value) ? strtod(value, NULL) : 0;
}

int PtAccReadM(int accid, int hPt, char *nm, int nMax)
{
    if (nMax <= 0)
        return 0;
    nm[0] = 0;
    return read_tag(point(hPt), nm, (size_t)nMax + 1);
}

int PtAccWriteI(int accid, int hPt, int value)
{
    char text[32];
    snprintf(text, sizeof text, "%d", value);
    return write_tag(point(hPt), text);
}

int PtAccWriteD(int accid, int hPt, short value)
{
    return PtAccWriteI(accid, hPt, value != 0);
}

int PtAccWriteR(int accid, int hPt, float value)
{
    char text[64];
    snprintf(text, sizeof text, "%g", value);
    return write_tag(point(hPt), text);
}

int PtAccWriteA(int accid, int hPt, double value)
{
    char text[64];
    snprintf(text, sizeof text, "%.17g", value);
    return write_tag(point(hPt), text);
}

int PtAccWriteM(int accid, int hPt, const char *value)
{
    return write_tag(point(hPt), value);
}
