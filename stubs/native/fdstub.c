/*
 * Stand-in for the Fdse engine programs, NvController, NvEmgTelop and NsAssist, which these
 * machines lack. One program placed under each of their names; it logs every call to fdstub.log
 * beside itself.
 *   NAME -c COMMAND [-i ID] ...  prints the reply (GetStatus: "[-1]:<hex window>", then the result
 *                                "0"); Quit asks the screen with that id to end.
 *   NAME ...                     stays up until NAME[.ID].ctl appears beside it (or it is ended);
 *                                FdProxyConfig ends at once. FdScheduler's -c names the settings
 *                                file, not a command.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <libgen.h>
#include <limits.h>

static char dir[PATH_MAX];

static void control_file(char *out, const char *name, const char *id)
{
	if (id)
		snprintf(out, PATH_MAX, "%s/%s.%s.ctl", dir, name, id);
	else
		snprintf(out, PATH_MAX, "%s/%s.ctl", dir, name);
}

int main(int argc, char **argv)
{
	char self[PATH_MAX], name[PATH_MAX], path[PATH_MAX];
	const char *command = NULL, *id = NULL;
	ssize_t n = readlink("/proc/self/exe", self, sizeof(self) - 1);
	int i;
	FILE *f;

	self[n > 0 ? n : 0] = '\0';
	strcpy(dir, self);
	strcpy(dir, dirname(dir));
	strcpy(name, basename(self));
	if (strlen(name) > 4 && strcmp(name + strlen(name) - 4, ".exe") == 0)
		name[strlen(name) - 4] = '\0';

	for (i = 1; i < argc; i++) {
		if (strcmp(argv[i], "-c") == 0 && i + 1 < argc)
			command = argv[i + 1];
		else if (strcmp(argv[i], "-i") == 0 && i + 1 < argc)
			id = argv[i + 1];
	}

	snprintf(path, sizeof(path), "%s/fdstub.log", dir);
	if ((f = fopen(path, "a")) != NULL) {
		fprintf(f, "%s", name);
		for (i = 1; i < argc; i++)
			fprintf(f, " %s", argv[i]);
		fprintf(f, "\n");
		fclose(f);
	}

	if (command && strcmp(name, "FdScheduler") != 0) {
		if (strcmp(command, "GetStatus") == 0)
			printf("[-1]:%X\r\n", (unsigned int)getpid());
		if (strcmp(command, "Quit") == 0) {
			control_file(path, name, id);
			if ((f = fopen(path, "w")) != NULL) {
				fprintf(f, "quit\n");
				fclose(f);
			}
		}
		printf("0\r\n");
		return 0;
	}

	if (strcmp(name, "FdProxyConfig") == 0)
		return 0;

	control_file(path, name, id);
	unlink(path);
	while (access(path, F_OK) != 0)
		usleep(100000);
	unlink(path);
	return 0;
}
