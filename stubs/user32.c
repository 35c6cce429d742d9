/* Stand-in for Windows' user32.dll, for running the program under Mono on X11.
 * Mono resolves DllImport("user32.dll") to libuser32.so; stubs/run builds it.
 * GetDC hands out a libgdiplus Graphics on an X drawable, which Mono's gdi32 (libgdiplus)
 * BitBlt copies from; RegisterHotKey grabs the key on the X root window and sends
 * WM_HOTKEY to the window as Mono's X11 driver expects a posted message. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <pthread.h>

int GdipCreateFromXDrawable_linux(Drawable d, Display *dpy, void **graphics);
int GdipDeleteGraphics(void *graphics);

#define WM_HOTKEY 0x0312
#define MAX_HOTKEYS 64

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct hotkey { Window hwnd; int id; unsigned vk, mods, mask; KeyCode code; } hotkeys[MAX_HOTKEYS];
static int count;

static Display *display(void)
{
    if (!dpy)
        dpy = XOpenDisplay(NULL);
    return dpy;
}

void *GetDesktopWindow(void)
{
    return (void *)DefaultRootWindow(display());
}

void *GetDC(void *hwnd)
{
    void *graphics = NULL;
    GdipCreateFromXDrawable_linux((Drawable)hwnd, display(), &graphics);
    return graphics;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    return GdipDeleteGraphics(hdc) == 0;
}

/* Reads the grabbed key presses and posts WM_HOTKEY to the window that registered the key */
static void *listen(void *unused)
{
    XEvent ev;
    for (;;) {
        XNextEvent(dpy, &ev);
        if (ev.type != KeyPress)
            continue;
        pthread_mutex_lock(&lock);
        for (int i = 0; i < count; i++) {
            struct hotkey *h = &hotkeys[i];
            if (h->code != ev.xkey.keycode || h->mask != (ev.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)))
                continue;
            XEvent msg = { .xclient = { .type = ClientMessage, .window = h->hwnd, .format = 32,
                .message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False) } };
            long data[] = { h->hwnd, WM_HOTKEY, h->id, (h->vk << 16) | h->mods };
            for (int j = 0; j < 4; j++)
                msg.xclient.data.l[j] = data[j];
            XSendEvent(dpy, h->hwnd, False, NoEventMask, &msg);
            XFlush(dpy);
        }
        pthread_mutex_unlock(&lock);
    }
    return NULL;
}

int RegisterHotKey(void *hwnd, int id, unsigned mods, unsigned vk)
{
    static pthread_t thread;
    /* MOD_ALT, MOD_CONTROL, MOD_SHIFT, MOD_WIN */
    unsigned masks[] = { Mod1Mask, ControlMask, ShiftMask, Mod4Mask }, mask = 0;
    for (int i = 0; i < 4; i++)
        if (mods & (1u << i))
            mask |= masks[i];
    /* the virtual keys of A-Z and 0-9 are their ASCII codes; X keysyms of letters are lower case */
    KeySym sym = (vk >= 'A' && vk <= 'Z') ? vk + ('a' - 'A') : vk;
    KeyCode code = XKeysymToKeycode(display(), sym);
    if (!code || count == MAX_HOTKEYS)
        return 0;
    pthread_mutex_lock(&lock);
    hotkeys[count++] = (struct hotkey){ (Window)hwnd, id, vk, mods, mask, code };
    XGrabKey(dpy, code, mask, DefaultRootWindow(dpy), False, GrabModeAsync, GrabModeAsync);
    XFlush(dpy);
    pthread_mutex_unlock(&lock);
    if (!thread)
        pthread_create(&thread, NULL, listen, NULL);
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < count; i++) {
        if (hotkeys[i].hwnd != (Window)hwnd || hotkeys[i].id != id)
            continue;
        XUngrabKey(dpy, hotkeys[i].code, hotkeys[i].mask, DefaultRootWindow(dpy));
        XFlush(dpy);
        hotkeys[i] = hotkeys[--count];
        pthread_mutex_unlock(&lock);
        return 1;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}
