/* Stand-in for the native gender.dll (first-name gender lookup): not the real library; written from the
   project's calls (004 NativeMethods/GenderHelper). Reads a names file of lines "<code> <name>", code one of
   M (male), F (female), m (mostly male), f (mostly female), ? (unisex); '#' starts a comment line.
   get_gender answers that code, ' ' for a name not in the file, 'I' when the file can't be read.
   Build: gcc -shared -fPIC -O2 -o libgender.so gender.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct entry { char code; char *name; };

static char *names_file;
static struct entry *entries;
static size_t count;
static int loaded;

void cleanup_gender(void)
{
	for (size_t i = 0; i < count; i++)
		free(entries[i].name);
	free(entries);
	entries = NULL;
	count = 0;
	loaded = 0;
}

void set_names_file(const char *filename)
{
	cleanup_gender();
	free(names_file);
	names_file = filename ? strdup(filename) : NULL;
}

/* lower case for ASCII and the UTF-8 Latin-1 capitals (Ä Ö Ü É ...: C3 80..9E, not C3 97) */
static void fold(char *s)
{
	for (unsigned char *p = (unsigned char *)s; *p; p++) {
		if (*p >= 'A' && *p <= 'Z')
			*p += 32;
		else if (*p == 0xC3 && p[1] >= 0x80 && p[1] <= 0x9E && p[1] != 0x97)
			*++p += 32;
	}
}

static char *trim(char *s)
{
	while (*s == ' ' || *s == '\t')
		s++;
	size_t n = strlen(s);
	while (n > 0 && strchr(" \t\r\n", s[n - 1]))
		s[--n] = 0;
	return s;
}

static int load(void)
{
	char line[256];
	size_t cap = 0;
	FILE *f = names_file ? fopen(names_file, "r") : NULL;
	if (!f)
		return 0;
	while (fgets(line, sizeof line, f)) {
		char *name = trim(line + 1);
		if (!strchr("MFmf?", line[0]) || line[0] == 0 || *name == 0)
			continue;
		if (count == cap) {
			cap = cap ? cap * 2 : 256;
			entries = realloc(entries, cap * sizeof *entries);
		}
		fold(name);
		entries[count].code = line[0];
		entries[count++].name = strdup(name);
	}
	fclose(f);
	loaded = 1;
	return 1;
}

short get_gender(const char *vorname, short compare_mode, short country)
{
	char buf[256];
	if (!loaded && !load())
		return 'I';
	if (!vorname)
		return ' ';
	snprintf(buf, sizeof buf, "%s", vorname);
	char *name = trim(buf);
	fold(name);
	for (size_t i = 0; i < count; i++)
		if (strcmp(entries[i].name, name) == 0)
			return entries[i].code;
	return ' ';
}
