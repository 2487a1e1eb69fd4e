/* Stand-in for the few user32.dll window functions that 043's FormControl and FormPanel call
 * (DllImport "USER32"), off Windows, where Mono's own window system (System.Windows.Forms.XplatUI)
 * holds the windows. SendMessageW, SetParent and DestroyWindow hand the call to XplatUI through
 * Mono's embedding API, so a message reaches the window procedure and a window moves under its new
 * parent as on Windows. ShowWindow keeps a window's maximized state, which IsZoomed reports (the
 * layout manager sizes maximized image boxes itself). BeginPaint gives no device context, so
 * FormControl paints no border of its own; EndPaint pairs it. Built to libUSER32.so beside a
 * program that shows image boxes. */
#include <pthread.h>
#include <stdint.h>
#include <string.h>

#define SW_HIDE 0
#define SW_SHOWMAXIMIZED 3
#define MAX_WINDOWS 4096

extern void *mono_image_loaded(const char *name);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

static intptr_t maximized[MAX_WINDOWS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* A static method of Mono's System.Windows.Forms.XplatUI. */
static void *xplatui_method(const char *name, int param_count)
{
    void *image = mono_image_loaded("System.Windows.Forms");
    void *klass = image ? mono_class_from_name(image, "System.Windows.Forms", "XplatUI") : NULL;
    return klass ? mono_class_get_method_from_name(klass, name, param_count) : NULL;
}

static int find(intptr_t hwnd)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (maximized[i] == hwnd) return i;
    return -1;
}

static void set_maximized(intptr_t hwnd, int on)
{
    pthread_mutex_lock(&lock);
    int i = find(hwnd);
    if (on && i < 0 && (i = find(0)) >= 0) maximized[i] = hwnd;
    else if (!on && i >= 0) maximized[i] = 0;
    pthread_mutex_unlock(&lock);
}

int IsZoomed(intptr_t hwnd)
{
    pthread_mutex_lock(&lock);
    int zoomed = hwnd != 0 && find(hwnd) >= 0;
    pthread_mutex_unlock(&lock);
    return zoomed;
}

/* Returns whether the window was visible before, as Windows does; every window here is taken as
 * shown. */
int ShowWindow(intptr_t hwnd, int command)
{
    set_maximized(hwnd, command == SW_SHOWMAXIMIZED);
    return command != SW_HIDE;
}

intptr_t SendMessageW(intptr_t hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    void *method = xplatui_method("SendMessage", 4);
    if (!method) return 0;
    void *args[] = { &hwnd, &msg, &wparam, &lparam };
    void *exc = NULL;
    void *result = mono_runtime_invoke(method, NULL, args, &exc);
    return result && !exc ? *(intptr_t *)mono_object_unbox(result) : 0;
}

/* Moves a window under a new parent (none: Mono's parking window); returns the previous parent. */
intptr_t SetParent(intptr_t hwnd, intptr_t parent)
{
    void *method = xplatui_method("SetParent", 2);
    if (!method) return 0;
    void *args[] = { &hwnd, &parent };
    void *exc = NULL;
    void *result = mono_runtime_invoke(method, NULL, args, &exc);
    return result && !exc ? *(intptr_t *)mono_object_unbox(result) : 0;
}

int DestroyWindow(intptr_t hwnd)
{
    void *method = xplatui_method("DestroyWindow", 1);
    if (!method) return 0;
    set_maximized(hwnd, 0);
    void *args[] = { &hwnd };
    void *exc = NULL;
    mono_runtime_invoke(method, NULL, args, &exc);
    return exc == NULL;
}

/* PAINTSTRUCT: the DC, whether to erase, the paint rectangle, then reserved fields. */
struct paintstruct { intptr_t hdc; int32_t erase; int32_t rect[4]; int32_t restore, inc_update; uint8_t reserved[32]; };

intptr_t BeginPaint(intptr_t hwnd, struct paintstruct *paint)
{
    (void)hwnd;
    if (paint) memset(paint, 0, sizeof *paint);
    return 0;
}

int EndPaint(intptr_t hwnd, const struct paintstruct *paint)
{
    (void)hwnd; (void)paint;
    return 1;
}
