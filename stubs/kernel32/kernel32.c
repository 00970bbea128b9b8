/*
 * Stand-in for the Windows profile API of kernel32 (GetPrivateProfileString and
 * WritePrivateProfileString), built as libkernel32.so so that IniFile's DllImport("kernel32")
 * works under Mono. Only the two calls IniFile makes, with the signatures it declares.
 * Section and key names compare case-insensitively; spaces around names and values are trimmed.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* Reads the whole file; NULL when it can't be opened. */
static char *load(const char *path)
{
	FILE *f = fopen(path, "rb");
	char *buf;
	long len;

	if (f == NULL)
		return NULL;
	fseek(f, 0, SEEK_END);
	len = ftell(f);
	fseek(f, 0, SEEK_SET);
	buf = malloc(len + 1);
	len = (long)fread(buf, 1, len, f);
	buf[len] = '\0';
	fclose(f);
	return buf;
}

/* Trims spaces (and a trailing '\r') in place. */
static char *trim(char *s)
{
	char *e;

	while (isspace((unsigned char)*s))
		s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1]))
		*--e = '\0';
	return s;
}

/* Splits the next line off *pos (NUL-terminating it); NULL at the end of the text. */
static char *next_line(char **pos)
{
	char *line = *pos, *nl;

	if (*line == '\0')
		return NULL;
	nl = strchr(line, '\n');
	if (nl != NULL)
	{
		*nl = '\0';
		*pos = nl + 1;
	}
	else
		*pos = line + strlen(line);
	return line;
}

/* Sets *is_header for a "[name]" line and tells whether name is the given section. */
static int section_is(const char *line, const char *section, int *is_header)
{
	char tmp[1024], *t, *end;

	strncpy(tmp, line, sizeof(tmp) - 1);
	tmp[sizeof(tmp) - 1] = '\0';
	t = trim(tmp);
	*is_header = (*t == '[' && (end = strchr(t, ']')) != NULL);
	if (!*is_header)
		return 0;
	*end = '\0';
	return strcasecmp(trim(t + 1), section) == 0;
}

/* For "key=value" whose key is the given one, returns the trimmed value in a copy, else NULL. */
static char *value_of(const char *line, const char *key, char *tmp, size_t size)
{
	char *eq;

	strncpy(tmp, line, size - 1);
	tmp[size - 1] = '\0';
	eq = strchr(tmp, '=');
	if (eq == NULL)
		return NULL;
	*eq = '\0';
	if (strcasecmp(trim(tmp), key) != 0)
		return NULL;
	return trim(eq + 1);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
	char *retVal, int size, const char *filePath)
{
	char *text = load(filePath), *pos = text, *line, *val;
	const char *found = def != NULL ? def : "";
	char tmp[4096];
	int in_section = 0, header, n;

	while (text != NULL && (line = next_line(&pos)) != NULL)
	{
		int match = section_is(line, section, &header);

		if (header)
			in_section = match;
		else if (in_section && (val = value_of(line, key, tmp, sizeof(tmp))) != NULL)
		{
			found = val;
			break;
		}
	}
	if (size <= 0)
		n = 0;
	else
	{
		n = (int)strlen(found);
		if (n > size - 1)
			n = size - 1;
		memcpy(retVal, found, n);
		retVal[n] = '\0';
	}
	free(text);
	return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
	const char *filePath)
{
	char *text = load(filePath), *pos = text, *line;
	char tmp[4096];
	int in_section = 0, done = 0, header;
	FILE *f;

	if (section == NULL || (f = fopen(filePath, "wb")) == NULL)
	{
		free(text);
		return 0;
	}
	while (text != NULL && (line = next_line(&pos)) != NULL)
	{
		int match = section_is(line, section, &header);

		if (header)
		{
			/* leaving the section without the key: add it at the section's end */
			if (in_section && !done && key != NULL && val != NULL)
			{
				fprintf(f, "%s=%s\n", key, val);
				done = 1;
			}
			in_section = match;
			if (in_section && key == NULL)
				continue;
		}
		else if (in_section && key == NULL)
			continue;
		else if (in_section && value_of(line, key, tmp, sizeof(tmp)) != NULL)
		{
			if (!done && val != NULL)
				fprintf(f, "%s=%s\n", key, val);
			done = 1;
			continue;
		}
		fprintf(f, "%s\n", line);
	}
	if (!done && key != NULL && val != NULL)
	{
		if (!in_section)
			fprintf(f, "[%s]\n", section);
		fprintf(f, "%s=%s\n", key, val);
	}
	fclose(f);
	free(text);
	return 1;
}
