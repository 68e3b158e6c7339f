/* Stands in for the Windows API that Mono lacks on Linux: winspool.drv raw printing (OpenPrinterA,
   StartDocPrinterA, StartPagePrinter, WritePrinter, EndPagePrinter, EndDocPrinter, ClosePrinter) and
   kernel32 GetPrivateProfileString. Mapped with a Mono <dllmap>; the raw bytes of a printer named N are
   appended to $PRN_DIR/N.raw (PRN_DIR defaults to /tmp/prn). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

typedef struct { char *pDocName, *pOutputFile, *pDatatype; } DOC_INFO_1;
typedef struct { char path[1024]; FILE *f; } PRN;

int OpenPrinterA(const char *name, PRN **h, void *defaults) {
  const char *dir = getenv("PRN_DIR");
  PRN *p = calloc(1, sizeof(PRN));
  int n = snprintf(p->path, sizeof p->path, "%s/", dir && *dir ? dir : "/tmp/prn");
  for (; name && *name && n < (int)sizeof p->path - 5; name++) p->path[n++] = (*name == '/' || *name == '\\') ? '_' : *name;
  strcpy(p->path + n, ".raw");
  *h = p;
  return 1;
}
int StartDocPrinterA(PRN *h, int level, DOC_INFO_1 *di) { return (h->f = fopen(h->path, "ab")) ? 1 : 0; }
int StartPagePrinter(PRN *h) { return h->f != NULL; }
int WritePrinter(PRN *h, const void *buf, int count, int *written) {
  *written = h->f ? (int)fwrite(buf, 1, count, h->f) : 0;
  return *written == count;
}
int EndPagePrinter(PRN *h) { return h->f ? fflush(h->f) == 0 : 0; }
int EndDocPrinter(PRN *h) { int ok = h->f && fclose(h->f) == 0; h->f = NULL; return ok; }
int ClosePrinter(PRN *h) { if (h->f) fclose(h->f); free(h); return 1; }

static char *trim(char *s) {
  char *e;
  while (isspace((unsigned char)*s)) s++;
  for (e = s + strlen(s); e > s && isspace((unsigned char)e[-1]); ) *--e = 0;
  return s;
}

/* [section] key=value files as Windows reads them: names without case, blanks trimmed, one pair of quotes dropped */
unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def, char *out, unsigned int size, const char *file) {
  char line[2048], val[2048];
  const char *res = def ? def : "";
  FILE *f = file ? fopen(file, "r") : NULL;
  int in = 0;
  size_t n;
  while (f && fgets(line, sizeof line, f)) {
    char *s = trim(line), *eq;
    if (*s == '[') {
      char *e = strchr(s, ']');
      if (e) *e = 0;
      in = app && strcasecmp(trim(s + 1), app) == 0;
    } else if (in && *s != ';' && (eq = strchr(s, '=')) != NULL) {
      *eq = 0;
      if (key && strcasecmp(trim(s), key) == 0) {
        char *v = trim(eq + 1);
        n = strlen(v);
        if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) { v[n - 1] = 0; v++; }
        strcpy(val, v);
        res = val;
        break;
      }
    }
  }
  if (f) fclose(f);
  if (!size) return 0;
  n = strlen(res);
  if (n > size - 1) n = size - 1;
  memcpy(out, res, n);
  out[n] = 0;
  return (unsigned int)n;
}
