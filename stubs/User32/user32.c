/*
 * Stand-in for the Windows user32 entry points that the WinForms controls of 004 and the layer
 * manager of 001 call (DllImport "user32.dll"). Mono finds this library by its file name, libuser32.so, beside the
 * calling assembly (and as its copy libUser32.so where an import spells it "User32.dll"). It is not Windows:
 * RegisterWindowMessage is answered here; the calls that need a window's state (and the double-click time)
 * are handed to the managed half (User32StandIn.dll, beside this file), which answers from Mono's own WinForms windows.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <libgen.h>

typedef struct { int32_t x; int32_t y; } POINT;

/* One managed entry: fn says which user32 function is asked for. */
typedef intptr_t (*handler_t)(int fn, intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam);

enum { FN_SENDMESSAGE = 1, FN_POSTMESSAGE, FN_GETMESSAGEPOS, FN_CHILDWINDOWFROMPOINT,
       FN_GETCLASSNAME, FN_SCREENTOCLIENT, FN_GETKEYSTATE, FN_GETWINDOWLONG, FN_GETACTIVEWINDOW,
       FN_GETDOUBLECLICKTIME };

static void *handler_domain;
static handler_t handler;

/* Loads the managed half into the calling domain once, through Mono's embedding API, and keeps
 * the function pointer its Install method returns. */
static handler_t get_handler(void)
{
    void *(*domain_get)(void) = (void *(*)(void))dlsym(RTLD_DEFAULT, "mono_domain_get");
    void *domain = domain_get ? domain_get() : NULL;
    if (handler != NULL && domain == handler_domain)
        return handler;

    void *(*assembly_open)(void *, const char *) = (void *(*)(void *, const char *))dlsym(RTLD_DEFAULT, "mono_domain_assembly_open");
    void *(*get_image)(void *) = (void *(*)(void *))dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
    void *(*class_from_name)(void *, const char *, const char *) = (void *(*)(void *, const char *, const char *))dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*get_method)(void *, const char *, int) = (void *(*)(void *, const char *, int))dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    void *(*runtime_invoke)(void *, void *, void **, void **) = (void *(*)(void *, void *, void **, void **))dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    void *(*object_unbox)(void *) = (void *(*)(void *))dlsym(RTLD_DEFAULT, "mono_object_unbox");
    if (!domain || !assembly_open || !get_image || !class_from_name || !get_method || !runtime_invoke || !object_unbox)
        return NULL;

    Dl_info info;
    char dir[4096], path[4200];
    if (!dladdr((void *)get_handler, &info) || info.dli_fname == NULL)
        return NULL;
    snprintf(dir, sizeof dir, "%s", info.dli_fname);
    snprintf(path, sizeof path, "%s/User32StandIn.dll", dirname(dir));

    void *assembly = assembly_open(domain, path);
    void *klass = assembly ? class_from_name(get_image(assembly), "User32StandIn", "WindowManager") : NULL;
    void *method = klass ? get_method(klass, "Install", 0) : NULL;
    if (method == NULL) {
        fprintf(stderr, "user32 stand-in: cannot load %s\n", path);
        return NULL;
    }
    void *exc = NULL;
    void *result = runtime_invoke(method, NULL, NULL, &exc);
    if (result == NULL || exc != NULL)
        return NULL;
    handler = *(handler_t *)object_unbox(result);
    handler_domain = domain;
    return handler;
}

static intptr_t call(int fn, intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
    handler_t h = get_handler();
    return h ? h(fn, hwnd, msg, wParam, lParam) : 0;
}

intptr_t SendMessage(intptr_t hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return call(FN_SENDMESSAGE, hWnd, (int)msg, wParam, lParam);
}

int32_t PostMessage(intptr_t hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return (int32_t)call(FN_POSTMESSAGE, hWnd, (int)msg, wParam, lParam);
}

uint32_t GetMessagePos(void)
{
    return (uint32_t)call(FN_GETMESSAGEPOS, 0, 0, 0, 0);
}

intptr_t ChildWindowFromPoint(intptr_t hWndParent, POINT pt)
{
    return call(FN_CHILDWINDOWFROMPOINT, hWndParent, 0, pt.x, pt.y);
}

int32_t GetClassName(intptr_t hWnd, char *lpClassName, int32_t nMaxCount)
{
    return (int32_t)call(FN_GETCLASSNAME, hWnd, nMaxCount, (intptr_t)lpClassName, 0);
}

int32_t ScreenToClient(intptr_t hWnd, POINT *lpPoint)
{
    return (int32_t)call(FN_SCREENTOCLIENT, hWnd, 0, (intptr_t)lpPoint, 0);
}

int32_t GetKeyState(int32_t nVirtKey)
{
    return (int32_t)call(FN_GETKEYSTATE, 0, nVirtKey, 0, 0);
}

int64_t GetWindowLong(intptr_t hWnd, int32_t nIndex)
{
    return (int64_t)call(FN_GETWINDOWLONG, hWnd, nIndex, 0, 0);
}

intptr_t GetActiveWindow(void)
{
    return call(FN_GETACTIVEWINDOW, 0, 0, 0, 0);
}

uint32_t GetDoubleClickTime(void)
{
    return (uint32_t)call(FN_GETDOUBLECLICKTIME, 0, 0, 0, 0);
}

/* Registered message ids: the same name (any case) always gives the same id, from 0xC000 up. */
static char registered[256][256];
static int registered_count;

uint32_t RegisterWindowMessage(const char *lpString)
{
    if (lpString == NULL || *lpString == '\0')
        return 0;
    for (int i = 0; i < registered_count; i++)
        if (strcasecmp(registered[i], lpString) == 0)
            return 0xC000 + i;
    if (registered_count == 256 || strlen(lpString) >= sizeof registered[0])
        return 0;
    strcpy(registered[registered_count], lpString);
    return 0xC000 + registered_count++;
}
