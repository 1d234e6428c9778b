/*
 * Stand-in for what MONO_IOMAP=all does on Windows-minded code: Debian's Mono 6.8 still maps
 * backslashes when it opens a file, but System.IO's File.Exists, Directory.GetFiles, File.Delete,
 * Directory.CreateDirectory and the like no longer do. Loaded with LD_PRELOAD by the start script
 * and the test run, it turns '\' into '/' in the paths those calls pass to the C library, and
 * where such a path does not exist it looks each part of it up without regard to case.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <dirent.h>
#include <fcntl.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <unistd.h>
#include <utime.h>
#include <sys/time.h>

#define NEXT(name) static __typeof__(name) *real = NULL; if (!real) real = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)

/* Each part of the path, if it does not exist as written, is replaced by an entry of its folder
   that differs only in case. */
static void fold_case(char *p)
{
	struct stat st;
	static int (*real_stat)(const char *, struct stat *) = NULL;
	if (!real_stat) real_stat = (int (*)(const char *, struct stat *))dlsym(RTLD_NEXT, "stat");
	if (real_stat(p, &st) == 0) return;
	char *part = p;
	while (*part) {
		char *end = strchr(part, '/');
		if (end == part) { part++; continue; }
		char saved = end ? *end : 0;
		if (end) *end = 0;
		if (real_stat(p, &st) != 0) {
			char dir[4096];
			size_t dl = (size_t)(part - p);
			if (dl == 0) strcpy(dir, ".");
			else { memcpy(dir, p, dl); dir[dl] = 0; }
			static DIR *(*real_opendir)(const char *) = NULL;
			if (!real_opendir) real_opendir = (DIR *(*)(const char *))dlsym(RTLD_NEXT, "opendir");
			DIR *d = real_opendir(dir);
			if (d) {
				struct dirent *e;
				while ((e = readdir(d)))
					if (strcasecmp(e->d_name, part) == 0 && strlen(e->d_name) == strlen(part)) {
						memcpy(part, e->d_name, strlen(part));
						break;
					}
				closedir(d);
			}
		}
		if (!end) break;
		*end = saved;
		part = end + 1;
	}
}

static const char *map(const char *path, char *buf)
{
	if (!path || !strchr(path, '\\')) return path;
	size_t n = strlen(path);
	if (n >= 4096) return path;
	for (size_t i = 0; i <= n; i++) buf[i] = path[i] == '\\' ? '/' : path[i];
	fold_case(buf);
	return buf;
}

int stat(const char *p, struct stat *s) { char b[4096]; NEXT(stat); return real(map(p, b), s); }
int lstat(const char *p, struct stat *s) { char b[4096]; NEXT(lstat); return real(map(p, b), s); }
int access(const char *p, int m) { char b[4096]; NEXT(access); return real(map(p, b), m); }
int chdir(const char *p) { char b[4096]; NEXT(chdir); return real(map(p, b)); }
int chmod(const char *p, mode_t m) { char b[4096]; NEXT(chmod); return real(map(p, b), m); }
/* System.IO makes the parent folders itself only where it sees '/': the mapped path gets them here. */
int mkdir(const char *p, mode_t m)
{
	char b[4096];
	NEXT(mkdir);
	const char *q = map(p, b);
	if (q == p) return real(p, m);
	for (char *s = b + 1; *s; s++)
		if (*s == '/') { *s = 0; real(b, m); *s = '/'; }
	return real(b, m);
}
int rmdir(const char *p) { char b[4096]; NEXT(rmdir); return real(map(p, b)); }
int unlink(const char *p) { char b[4096]; NEXT(unlink); return real(map(p, b)); }
DIR *opendir(const char *p) { char b[4096]; NEXT(opendir); return real(map(p, b)); }
FILE *fopen(const char *p, const char *m) { char b[4096]; NEXT(fopen); return real(map(p, b), m); }
char *realpath(const char *p, char *r) { char b[4096]; NEXT(realpath); return real(map(p, b), r); }
ssize_t readlink(const char *p, char *r, size_t n) { char b[4096]; NEXT(readlink); return real(map(p, b), r, n); }
int utime(const char *p, const struct utimbuf *t) { char b[4096]; NEXT(utime); return real(map(p, b), t); }
int utimes(const char *p, const struct timeval t[2]) { char b[4096]; NEXT(utimes); return real(map(p, b), t); }
int rename(const char *a, const char *n) { char b1[4096], b2[4096]; NEXT(rename); return real(map(a, b1), map(n, b2)); }
int link(const char *a, const char *n) { char b1[4096], b2[4096]; NEXT(link); return real(map(a, b1), map(n, b2)); }
int symlink(const char *a, const char *n) { char b1[4096], b2[4096]; NEXT(symlink); return real(map(a, b1), map(n, b2)); }

int open(const char *p, int f, ...)
{
	char b[4096];
	mode_t m = 0;
	if (f & (O_CREAT | O_TMPFILE)) { va_list a; va_start(a, f); m = va_arg(a, mode_t); va_end(a); }
	NEXT(open);
	return real(map(p, b), f, m);
}
