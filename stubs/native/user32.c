/*
 * Stand-in for the Windows desktop's user32.dll, which this machine has no desktop for. Its
 * SystemParametersInfo records the action, the parameter, the string it was given (the wallpaper
 * file for SPI_SETDESKWALLPAPER) and the flags in user32.dll.log in the temp folder ($TMPDIR, else
 * /tmp), and answers success (nonzero). Built as libuser32.dll.so, the name Mono probes for
 * "user32.dll".
 */
#include <stdio.h>
#include <stdlib.h>

int SystemParametersInfo(int uAction, int uParam, const char *lpvParam, int fuWinIni)
{
    char path[4096];
    const char *tmp = getenv("TMPDIR");
    snprintf(path, sizeof path, "%s/user32.dll.log", tmp && *tmp ? tmp : "/tmp");
    FILE *f = fopen(path, "w");
    if (!f)
        return 0;
    fprintf(f, "action=%d\nparam=%d\nfile=%s\nflags=%d\n", uAction, uParam, lpvParam ? lpvParam : "", fuWinIni);
    fclose(f);
    return 1;
}
