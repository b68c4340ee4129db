/* Stand-in for the photo program ("ZenneVio Photo Software.exe") and the separate updater
 * ("ZenneVio Photo Software Update.exe"). The build compiles it under both names into the folder
 * above the middleware's exe, where it starts them. A native program, so that its process is named
 * after its file as the real ones are. It logs its name and arguments to started.log beside itself,
 * then stays running until it is closed. */
#include <libgen.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char exe[4096] = "", logPath[4200];
    readlink("/proc/self/exe", exe, sizeof exe - 1);
    char *name = strdup(basename(strdup(exe)));
    snprintf(logPath, sizeof logPath, "%s/started.log", dirname(exe));
    FILE *log = fopen(logPath, "a");
    fprintf(log, "%s started", name);
    for (int i = 1; i < argc; i++)
        fprintf(log, " %s", argv[i]);
    fprintf(log, "\n");
    fclose(log);
    pause();
    return 0;
}
