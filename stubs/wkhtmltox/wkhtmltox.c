/*
 * Stand-in for wkhtmltopdf's C library (libwkhtmltox), for Linux, where Debian ships only the
 * wkhtmltopdf program. It takes the same calls as the library (settings, objects, convert,
 * output, error callback): it keeps the settings and objects it is handed and, on convert, runs
 * the wkhtmltopdf program with them as command-line options, then reads the PDF back.
 * Built into the program's folder as libwkhtmltox.so by wkhtmltox.targets.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/wait.h>

typedef struct settings {
	int count;
	char **names;
	char **values;
} settings;

typedef struct converter converter;
typedef void (*str_callback)(converter *, const char *);

typedef struct object {
	settings *settings;
	char *data;
} object;

struct converter {
	settings *global;
	int object_count;
	object *objects;
	str_callback error;
	unsigned char *output;
	long output_length;
};

/* How a setting becomes command-line options: 'v' the option and the value; 'b' the first
 * option for "true", the second for "false" (NULL: none); 'g' the option for "Grayscale";
 * 'o' the output file; 'p' the page to convert when the object brings no HTML of its own. */
typedef struct option {
	const char *name;
	char kind;
	const char *on;
	const char *off;
} option;

static const option global_options[] = {
	{ "size.paperSize", 'v', "--page-size", NULL },
	{ "size.width", 'v', "--page-width", NULL },
	{ "size.height", 'v', "--page-height", NULL },
	{ "orientation", 'v', "--orientation", NULL },
	{ "colorMode", 'g', "--grayscale", NULL },
	{ "dpi", 'v', "--dpi", NULL },
	{ "pageOffset", 'v', "--page-offset", NULL },
	{ "copies", 'v', "--copies", NULL },
	{ "collate", 'b', "--collate", "--no-collate" },
	{ "outline", 'b', "--outline", "--no-outline" },
	{ "outlineDepth", 'v', "--outline-depth", NULL },
	{ "dumpOutline", 'v', "--dump-outline", NULL },
	{ "out", 'o', NULL, NULL },
	{ "documentTitle", 'v', "--title", NULL },
	{ "useCompression", 'b', NULL, "--no-pdf-compression" },
	{ "margin.top", 'v', "--margin-top", NULL },
	{ "margin.bottom", 'v', "--margin-bottom", NULL },
	{ "margin.left", 'v', "--margin-left", NULL },
	{ "margin.right", 'v', "--margin-right", NULL },
	{ "imageDPI", 'v', "--image-dpi", NULL },
	{ "imageQuality", 'v', "--image-quality", NULL },
	{ "load.cookieJar", 'v', "--cookie-jar", NULL },
	{ NULL, 0, NULL, NULL }
};

static const option object_options[] = {
	{ "page", 'p', NULL, NULL },
	{ "useExternalLinks", 'b', "--enable-external-links", "--disable-external-links" },
	{ "useLocalLinks", 'b', "--enable-internal-links", "--disable-internal-links" },
	{ "produceForms", 'b', "--enable-forms", "--disable-forms" },
	{ "includeInOutline", 'b', "--include-in-outline", "--exclude-from-outline" },
	{ "web.background", 'b', "--background", "--no-background" },
	{ "web.loadImages", 'b', "--images", "--no-images" },
	{ "web.enableJavascript", 'b', "--enable-javascript", "--disable-javascript" },
	{ "web.enableIntelligentShrinking", 'b', "--enable-smart-shrinking", "--disable-smart-shrinking" },
	{ "web.minimumFontSize", 'v', "--minimum-font-size", NULL },
	{ "web.printMediaType", 'b', "--print-media-type", "--no-print-media-type" },
	{ "web.defaultEncoding", 'v', "--encoding", NULL },
	{ "web.userStyleSheet", 'v', "--user-style-sheet", NULL },
	{ "web.enablePlugins", 'b', "--enable-plugins", "--disable-plugins" },
	{ "load.username", 'v', "--username", NULL },
	{ "load.password", 'v', "--password", NULL },
	{ "load.jsdelay", 'v', "--javascript-delay", NULL },
	{ "load.zoomFactor", 'v', "--zoom", NULL },
	{ "load.windowStatus", 'v', "--window-status", NULL },
	{ "load.blockLocalFileAccess", 'b', "--disable-local-file-access", "--enable-local-file-access" },
	{ "load.stopSlowScripts", 'b', "--stop-slow-scripts", "--no-stop-slow-scripts" },
	{ "load.debugJavascript", 'b', "--debug-javascript", "--no-debug-javascript" },
	{ "load.loadErrorHandling", 'v', "--load-error-handling", NULL },
	{ "load.proxy", 'v', "--proxy", NULL },
	{ "header.fontSize", 'v', "--header-font-size", NULL },
	{ "header.fontName", 'v', "--header-font-name", NULL },
	{ "header.left", 'v', "--header-left", NULL },
	{ "header.center", 'v', "--header-center", NULL },
	{ "header.right", 'v', "--header-right", NULL },
	{ "header.line", 'b', "--header-line", "--no-header-line" },
	{ "header.spacing", 'v', "--header-spacing", NULL },
	{ "header.htmlUrl", 'v', "--header-html", NULL },
	{ "footer.fontSize", 'v', "--footer-font-size", NULL },
	{ "footer.fontName", 'v', "--footer-font-name", NULL },
	{ "footer.left", 'v', "--footer-left", NULL },
	{ "footer.center", 'v', "--footer-center", NULL },
	{ "footer.right", 'v', "--footer-right", NULL },
	{ "footer.line", 'b', "--footer-line", "--no-footer-line" },
	{ "footer.spacing", 'v', "--footer-spacing", NULL },
	{ "footer.htmlUrl", 'v', "--footer-html", NULL },
	{ NULL, 0, NULL, NULL }
};

static const option *find_option(const option *table, const char *name)
{
	for (; table->name != NULL; table++)
		if (strcmp(table->name, name) == 0)
			return table;
	return NULL;
}

static const char *settings_get(const settings *s, const char *name)
{
	for (int i = 0; i < s->count; i++)
		if (strcmp(s->names[i], name) == 0)
			return s->values[i];
	return NULL;
}

/* Returns 1 when the name is one the program takes, 0 (and keeps nothing) otherwise. */
static int settings_set(settings *s, const option *table, const char *name, const char *value)
{
	if (name == NULL || find_option(table, name) == NULL)
		return 0;
	for (int i = 0; i < s->count; i++)
		if (strcmp(s->names[i], name) == 0) {
			free(s->values[i]);
			s->values[i] = strdup(value != NULL ? value : "");
			return 1;
		}
	s->names = realloc(s->names, (s->count + 1) * sizeof(char *));
	s->values = realloc(s->values, (s->count + 1) * sizeof(char *));
	s->names[s->count] = strdup(name);
	s->values[s->count] = strdup(value != NULL ? value : "");
	s->count++;
	return 1;
}

static void settings_free(settings *s)
{
	if (s == NULL)
		return;
	for (int i = 0; i < s->count; i++) {
		free(s->names[i]);
		free(s->values[i]);
	}
	free(s->names);
	free(s->values);
	free(s);
}

typedef struct args {
	int count;
	char **items;
} args;

static void args_add(args *a, const char *item)
{
	a->items = realloc(a->items, (a->count + 2) * sizeof(char *));
	a->items[a->count++] = strdup(item);
	a->items[a->count] = NULL;
}

static void args_free(args *a)
{
	for (int i = 0; i < a->count; i++)
		free(a->items[i]);
	free(a->items);
}

/* Adds the options of every setting of s that the table maps to options. */
static void add_options(args *a, const settings *s, const option *table)
{
	for (int i = 0; i < s->count; i++) {
		const option *o = find_option(table, s->names[i]);
		const char *value = s->values[i];
		const char *chosen = NULL;
		switch (o->kind) {
		case 'v':
			args_add(a, o->on);
			args_add(a, value);
			break;
		case 'b':
			chosen = strcmp(value, "true") == 0 ? o->on : strcmp(value, "false") == 0 ? o->off : NULL;
			break;
		case 'g':
			chosen = strcmp(value, "Grayscale") == 0 ? o->on : NULL;
			break;
		}
		if (chosen != NULL)
			args_add(a, chosen);
	}
}

static void report_error(converter *c, const char *text)
{
	if (c->error != NULL)
		c->error(c, text);
}

/* Runs wkhtmltopdf with the arguments; lines it prints as "Error: ..." go to the error
 * callback. Returns the program's exit status, -1 when it could not be run. */
static int run_program(converter *c, args *a)
{
	int pipe_fds[2];
	if (pipe(pipe_fds) != 0)
		return -1;
	pid_t pid = fork();
	if (pid < 0) {
		close(pipe_fds[0]);
		close(pipe_fds[1]);
		return -1;
	}
	if (pid == 0) {
		dup2(pipe_fds[1], STDERR_FILENO);
		close(pipe_fds[0]);
		close(pipe_fds[1]);
		execvp(a->items[0], a->items);
		fprintf(stderr, "Error: cannot run %s\n", a->items[0]);
		_exit(127);
	}
	close(pipe_fds[1]);
	FILE *err = fdopen(pipe_fds[0], "r");
	char *line = NULL;
	size_t size = 0;
	ssize_t length;
	while ((length = getline(&line, &size, err)) > 0) {
		while (length > 0 && (line[length - 1] == '\n' || line[length - 1] == '\r'))
			line[--length] = '\0';
		if (strncmp(line, "Error: ", 7) == 0)
			report_error(c, line + 7);
	}
	free(line);
	fclose(err);
	int status;
	if (waitpid(pid, &status, 0) < 0 || !WIFEXITED(status))
		return -1;
	return WEXITSTATUS(status);
}

static int read_file(const char *path, unsigned char **data, long *length)
{
	FILE *f = fopen(path, "rb");
	if (f == NULL)
		return 0;
	fseek(f, 0, SEEK_END);
	*length = ftell(f);
	fseek(f, 0, SEEK_SET);
	*data = malloc(*length > 0 ? *length : 1);
	long read = (long)fread(*data, 1, *length, f);
	fclose(f);
	return read == *length;
}

static int write_file(const char *path, const char *text)
{
	FILE *f = fopen(path, "wb");
	if (f == NULL)
		return 0;
	size_t length = strlen(text);
	int written = fwrite(text, 1, length, f) == length;
	return fclose(f) == 0 && written;
}

int wkhtmltopdf_init(int use_graphics)
{
	(void)use_graphics;
	return 1;
}

int wkhtmltopdf_deinit(void)
{
	return 1;
}

settings *wkhtmltopdf_create_global_settings(void)
{
	return calloc(1, sizeof(settings));
}

settings *wkhtmltopdf_create_object_settings(void)
{
	return calloc(1, sizeof(settings));
}

int wkhtmltopdf_set_global_setting(settings *s, const char *name, const char *value)
{
	return settings_set(s, global_options, name, value);
}

int wkhtmltopdf_set_object_setting(settings *s, const char *name, const char *value)
{
	return settings_set(s, object_options, name, value);
}

/* The converter takes over the global settings, as the library's does. */
converter *wkhtmltopdf_create_converter(settings *global)
{
	converter *c = calloc(1, sizeof(converter));
	c->global = global;
	return c;
}

void wkhtmltopdf_set_error_callback(converter *c, str_callback callback)
{
	c->error = callback;
}

/* The converter takes over the object settings; data, when given, is the HTML to convert. */
void wkhtmltopdf_add_object(converter *c, settings *object_settings, const char *data)
{
	c->objects = realloc(c->objects, (c->object_count + 1) * sizeof(object));
	c->objects[c->object_count].settings = object_settings;
	c->objects[c->object_count].data = data != NULL ? strdup(data) : NULL;
	c->object_count++;
}

int wkhtmltopdf_convert(converter *c)
{
	free(c->output);
	c->output = NULL;
	c->output_length = 0;

	const char *tmp = getenv("TMPDIR");
	char dir[4096];
	snprintf(dir, sizeof dir, "%s/wkhtmltox-XXXXXX", tmp != NULL && *tmp != '\0' ? tmp : "/tmp");
	if (mkdtemp(dir) == NULL) {
		report_error(c, "Cannot create a temporary folder");
		return 0;
	}

	args a = { 0, NULL };
	args_add(&a, "wkhtmltopdf");
	args_add(&a, "--log-level");
	args_add(&a, "error");
	add_options(&a, c->global, global_options);
	int ok = 1;
	char path[4200];
	for (int i = 0; i < c->object_count && ok; i++) {
		const char *page = settings_get(c->objects[i].settings, "page");
		if (c->objects[i].data != NULL) {
			snprintf(path, sizeof path, "%s/object%d.html", dir, i);
			ok = write_file(path, c->objects[i].data);
			page = path;
		}
		if (page == NULL) {
			report_error(c, "An object has neither HTML nor a page");
			ok = 0;
		}
		if (ok) {
			args_add(&a, page);
			add_options(&a, c->objects[i].settings, object_options);
		}
	}

	/* Without an "out" setting the PDF is kept for wkhtmltopdf_get_output. */
	const char *out = settings_get(c->global, "out");
	char pdf[4200];
	snprintf(pdf, sizeof pdf, "%s/output.pdf", dir);
	int in_memory = out == NULL || *out == '\0';
	args_add(&a, in_memory ? pdf : out);

	if (ok) {
		int status = run_program(c, &a);
		if (status != 0) {
			snprintf(path, sizeof path, "wkhtmltopdf failed with exit code %d", status);
			report_error(c, path);
			ok = 0;
		}
	}
	if (ok && in_memory && !read_file(pdf, &c->output, &c->output_length)) {
		report_error(c, "wkhtmltopdf wrote no PDF");
		ok = 0;
	}

	args_free(&a);
	for (int i = 0; i < c->object_count; i++) {
		snprintf(path, sizeof path, "%s/object%d.html", dir, i);
		unlink(path);
	}
	unlink(pdf);
	rmdir(dir);
	return ok;
}

long wkhtmltopdf_get_output(converter *c, const unsigned char **data)
{
	*data = c->output;
	return c->output_length;
}

/* Frees the converter with the settings and objects it took over. */
void wkhtmltopdf_destroy_converter(converter *c)
{
	if (c == NULL)
		return;
	settings_free(c->global);
	for (int i = 0; i < c->object_count; i++) {
		settings_free(c->objects[i].settings);
		free(c->objects[i].data);
	}
	free(c->objects);
	free(c->output);
	free(c);
}
