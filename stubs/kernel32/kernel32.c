/* Stand-in for kernel32.dll's CreateProcess, which 048's ProcessLauncher imports to start the
 * dictation launcher (and the other programs the viewer starts), off Windows, where Mono has no
 * kernel32. The call is handed to System.Diagnostics.Process.Start(fileName, arguments) through
 * Mono's embedding API, as the .NET program would start it: Mono runs a managed program with its
 * own runtime. The program is the application name, or else the command line's first word (in
 * quotes when it holds spaces); the rest of the line is its arguments. Creation flags, startup
 * information and handles are not kept. Built to libkernel32.so beside a program that starts one;
 * Meltavex.dll.config beside it maps the library's import here (Mono sends kernel32 to itself). */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND 2

extern void *mono_domain_get(void);
extern void *mono_string_new(void *domain, const char *text);
extern void *mono_image_loaded(const char *name);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);

int32_t CreateProcess(const char *application, const char *command_line, void *process_attributes,
                      void *thread_attributes, int32_t inherit_handles, uint32_t flags, void *environment,
                      const char *directory, void *startup_info, void *process_information)
{
    (void)process_attributes; (void)thread_attributes; (void)inherit_handles; (void)flags;
    (void)environment; (void)directory; (void)startup_info; (void)process_information;
    const char *line = command_line ? command_line : "";
    char *file;
    if (application)
        file = strdup(application);
    else
    {
        int quoted = *line == '"';
        const char *start = line + quoted;
        const char *end = quoted ? strchr(start, '"') : strpbrk(start, " \t");
        if (!end)
            end = start + strlen(start);
        file = strndup(start, end - start);
        line = *end == '"' ? end + 1 : end;
    }
    while (*line == ' ' || *line == '\t')
        line++;

    void *image = mono_image_loaded("System");
    void *klass = image ? mono_class_from_name(image, "System.Diagnostics", "Process") : NULL;
    void *start = klass ? mono_class_get_method_from_name(klass, "Start", 2) : NULL;
    void *exc = NULL;
    if (start)
    {
        void *args[] = { mono_string_new(mono_domain_get(), file), mono_string_new(mono_domain_get(), line) };
        mono_runtime_invoke(start, NULL, args, &exc);
    }
    free(file);
    if (!start || exc)
    {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    return 1;
}
