/*
 * Stand-in for coredll.dll, the Windows Mobile device's system library: only the three registry
 * calls that TRegistry declares, built into libcoredll.so, which Mono loads for "coredll.dll".
 * It is not the device. Its registry is a text file, named by COREDLL_REGISTRY or registry.txt in
 * the working directory, one line a value: ROOT\subkey<TAB>name<TAB>value, all UTF-8.
 */
#define _GNU_SOURCE
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define REG_SZ	1
#define REG_CREATED_NEW_KEY	1
#define REG_OPENED_EXISTING_KEY	2
#define ERROR_INVALID_HANDLE	6
#define ERROR_WRITE_FAULT	29
#define ERROR_INVALID_PARAMETER	87

static const char *roots[] = { "HKCR", "HKCU", "HKLM", "HKU" };

static const char *registryFile(void) {
	const char *file = getenv("COREDLL_REGISTRY");
	return file ? file : "registry.txt";
}

/* The whole file as one string; a missing file is an empty registry. */
static char *readRegistry(void) {
	char *text = NULL;
	size_t size = 0;
	FILE *out = open_memstream(&text, &size);
	FILE *fp = fopen(registryFile(), "rb");
	int c;
	if( fp ){
		while( (c = fgetc(fp)) != EOF ){
			fputc(c, out);
		}
		fclose(fp);
	}
	fclose(out);
	return text;
}

/* The first line that starts with prefix; keys and names are compared without case, as on the device. */
static char *findLine(char *text, const char *prefix) {
	char *line = text;
	while( line && strncasecmp(line, prefix, strlen(prefix)) != 0 ){
		line = strchr(line, '\n');
		if( line ){
			line++;
		}
	}
	return line;
}

static char *toUtf8(const unsigned char *data, uint32_t size) {
	char *text = calloc(size * 2 + 1, 1), *in = (char *)data, *out = text;
	size_t inLeft = size, outLeft = size * 2;
	iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
	iconv(cd, &in, &inLeft, &out, &outLeft);
	iconv_close(cd);
	return text;
}

/* The handle is the key's full name, ROOT\subkey, until RegCloseKey. */
int RegCreateKeyEx(uintptr_t hKey, const char *lpSubKey, uint32_t dwReserved, const char *lpClass,
	uint32_t dwOptions, int32_t samDesired, intptr_t lpSecurityAttributes, intptr_t *phkResult,
	uint32_t *lpdwDisposition) {
	char *key, *prefix, *text;
	if( hKey < 0x80000000u || hKey > 0x80000003u ){
		return ERROR_INVALID_HANDLE;
	}
	asprintf(&key, "%s\\%s", roots[hKey - 0x80000000u], lpSubKey);
	asprintf(&prefix, "%s\t", key);
	text = readRegistry();
	*lpdwDisposition = findLine(text, prefix) ? REG_OPENED_EXISTING_KEY : REG_CREATED_NEW_KEY;
	*phkResult = (intptr_t)key;
	free(text);
	free(prefix);
	return 0;
}

/* Replaces the value's line, or adds one; the other lines stay. */
int RegSetValueEx(intptr_t hKey, const char *lpValueName, int32_t Reserved, int32_t dwType,
	const unsigned char *lpData, uint32_t cbData) {
	char *prefix, *text, *line, *rest, *value;
	FILE *fp;
	int res = ERROR_WRITE_FAULT;
	if( dwType != REG_SZ ){
		return ERROR_INVALID_PARAMETER;
	}
	asprintf(&prefix, "%s\t%s\t", (char *)hKey, lpValueName ? lpValueName : "");
	text = readRegistry();
	line = findLine(text, prefix);
	rest = line ? strchr(line, '\n') : NULL;
	if( !line ){
		line = text + strlen(text);
	}
	value = toUtf8(lpData, cbData);
	fp = fopen(registryFile(), "wb");
	if( fp ){
		fwrite(text, 1, line - text, fp);
		fprintf(fp, "%s%s\n%s", prefix, value, rest ? rest + 1 : "");
		res = fclose(fp) == 0 ? 0 : ERROR_WRITE_FAULT;
	}
	free(value);
	free(text);
	free(prefix);
	return res;
}

int RegCloseKey(intptr_t hKey) {
	free((char *)hKey);
	return 0;
}
