/*
 * Stand-in for the Windows User32.dll call MessageBox that InstallSupport's prompts and error
 * boxes use. Built with gcc into User32.dll beside InstallSupport.exe, where Mono finds it. It
 * prints the caption and text to standard error; a yes/no box reads its answer as one line from
 * standard input.
 */
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define MB_YESNO 4
#define IDOK 1
#define IDYES 6
#define IDNO 7

int MessageBox(int hwnd, const char *text, const char *caption, int type)
{
    char line[256];
    size_t length;

    (void)hwnd;
    fprintf(stderr, "[%s] %s\n", caption ? caption : "", text ? text : "");
    if (!(type & MB_YESNO))
        return IDOK;

    fprintf(stderr, "(yes/no) ");
    fflush(stderr);
    if (!fgets(line, sizeof line, stdin))
        return IDNO;
    length = strcspn(line, "\r\n");
    line[length] = '\0';
    return strcasecmp(line, "y") == 0 || strcasecmp(line, "yes") == 0 ? IDYES : IDNO;
}
