/* Stand-in for the Windows user32.dll and gdi32.dll functions that the Presenter declares
 * (src/ST/PInvoke/USER32.cs and GDI32.cs), built over X11 and libgdiplus so that the Presenter
 * runs on Linux under Mono. A <dllmap> in Presenter.exe.config points user32.dll and gdi32.dll
 * here (see build.sh).
 *
 * Handles: an HWND is an X window id, and a top-level window is a child of the root. An HBITMAP
 * or HICON is a libgdiplus GpBitmap*, which is what Bitmap.FromHbitmap and Icon.FromHandle take.
 * A window DC (GetDC, GetWindowDC) is a libgdiplus GpGraphics* on the window, so Graphics.FromHdc
 * works on it. A memory DC (CreateCompatibleDC) is a record of this file that holds the selected
 * bitmap. Every handle this file gives out is kept in one list, so a stale or foreign handle makes
 * a call fail instead of crashing. All X requests go through one connection of this file's own,
 * behind a mutex, and an X error (a window that is gone) only makes the call fail. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/extensions/Xfixes.h>
#include <X11/extensions/XRes.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define API __attribute__((visibility("default")))
typedef uintptr_t HWND;
typedef void *HANDLE;
typedef uint16_t WCHAR;

/* The structs as USER32.cs declares them (a C# bool field is a 4-byte BOOL). */
typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int cbSize, flags; HANDLE hCursor; POINT ptScreenPos; } CURSORINFO;
typedef struct { int fIcon, xHotspot, yHotspot; HANDLE hbmMask, hbmColor; } ICONINFO;
typedef struct { int length, flags, showCmd; POINT ptMinPosition, ptMaxPosition; RECT rcNormalPosition; } WINDOWPLACEMENT;
typedef int (*EnumWindowsProc)(HWND, intptr_t);

/* The parts of the libgdiplus flat API used here. */
typedef void GpBitmap;
typedef void GpGraphics;
typedef struct { int X, Y, Width, Height; } GpRect;
typedef struct { /* libgdiplus writes more than GDI+'s fields (palette, dpi, ...): room for them */
    unsigned Width, Height; int Stride, PixelFormat; void *Scan0; uintptr_t Reserved; char more[128];
} BitmapData;
typedef struct { uint32_t GdiplusVersion; void *DebugEventCallback; int SuppressBackgroundThread, SuppressExternalCodecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, void *scan0, GpBitmap **bitmap);
int GdipBitmapLockBits(GpBitmap *b, const GpRect *r, unsigned flags, int format, BitmapData *d);
int GdipBitmapUnlockBits(GpBitmap *b, BitmapData *d);
int GdipGetImageWidth(GpBitmap *b, unsigned *w);
int GdipGetImageHeight(GpBitmap *b, unsigned *h);
int GdipDisposeImage(GpBitmap *b);
int GdipCreateFromXDrawable_linux(Drawable d, Display *dpy, GpGraphics **graphics);
int GdipDeleteGraphics(GpGraphics *g);
#define PixelFormat32bppRGB 0x00022009
#define PixelFormat32bppARGB 0x0026200A
#define ImageLockModeWrite 2

enum { BITMAP, MEMDC, WINDC, CURSOR, ICON };
typedef struct Obj {
    struct Obj *next;
    HANDLE h;          /* the handle given out */
    int kind;
    Window win;        /* WINDC: the window it draws on */
    GpBitmap *sel;     /* MEMDC: the bitmap selected into it */
    int xhot, yhot;    /* CURSOR, ICON: the hotspot */
    unsigned long serial; /* CURSOR: the XFixes cursor serial */
} Obj;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static Window root;
static Atom a_net_wm_name, a_utf8, a_protocols, a_delete;
static Obj *objs;
static int xerr;
static XErrorHandler prev_handler;

/* Errors on this file's connection are noted in xerr; others go to the handler found before. */
static int on_xerror(Display *d, XErrorEvent *e)
{
    if (d == dpy) { xerr = e->error_code; return 0; }
    return prev_handler ? prev_handler(d, e) : 0;
}

/* Takes the mutex and opens the connection on first use; 0 (unlocked) when there is no display. */
static int lock(void)
{
    pthread_mutex_lock(&mu);
    if (!dpy) {
        XInitThreads();
        if (!(dpy = XOpenDisplay(NULL))) { pthread_mutex_unlock(&mu); return 0; }
        root = DefaultRootWindow(dpy);
        a_net_wm_name = XInternAtom(dpy, "_NET_WM_NAME", False);
        a_utf8 = XInternAtom(dpy, "UTF8_STRING", False);
        a_protocols = XInternAtom(dpy, "WM_PROTOCOLS", False);
        a_delete = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
        GpBitmap *probe = NULL; /* libgdiplus answers 18 (not initialised) before Mono starts it */
        if (GdipCreateBitmapFromScan0(1, 1, 0, PixelFormat32bppRGB, NULL, &probe) == 18) {
            GdiplusStartupInput in = { 1, NULL, 0, 0 };
            uintptr_t token;
            GdiplusStartup(&token, &in, NULL);
        } else if (probe) GdipDisposeImage(probe);
    }
    XErrorHandler h = XSetErrorHandler(on_xerror); /* Mono's X11 driver may have set its own */
    if (h != on_xerror) prev_handler = h;
    xerr = 0;
    return 1;
}

static void unlock(void) { pthread_mutex_unlock(&mu); }

static Obj *find(HANDLE h, int kind)
{
    for (Obj *o = objs; o && h; o = o->next)
        if (o->h == h && (kind < 0 || o->kind == kind)) return o;
    return NULL;
}

static Obj *add(HANDLE h, int kind)
{
    Obj *o = calloc(1, sizeof *o);
    o->h = h; o->kind = kind; o->next = objs; objs = o;
    return o;
}

static void drop(Obj *o)
{
    for (Obj **p = &objs; *p; p = &(*p)->next)
        if (*p == o) { *p = o->next; break; }
    if (o->kind == WINDC) GdipDeleteGraphics(o->h);
    else if (o->kind != MEMDC) GdipDisposeImage(o->h);
    free(o);
}

/* ---- strings: UTF-16 from and to Mono, UTF-8 on X ---- */

static char *to_utf8(const WCHAR *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return out;
}

/* Writes s into out as UTF-16, at most max units with the closing 0; returns the length. */
static int to_utf16(const char *s, WCHAR *out, int max)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    if (!out || max <= 0) return 0;
    while (p && *p && n < max - 1) {
        unsigned c = *p++, k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (k) c &= 0x3F >> k;
        while (k-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 63);
        if (c >= 0x10000) {
            if (n + 2 > max - 1) break;
            out[n++] = 0xD800 + ((c - 0x10000) >> 10);
            c = 0xDC00 + (c & 0x3FF);
        }
        out[n++] = c;
    }
    out[n] = 0;
    return n;
}

/* ---- windows ---- */

/* The title of w in UTF-8 (malloc'ed), from _NET_WM_NAME or else WM_NAME; NULL if none. */
static char *title(Window w)
{
    Atom props[2] = { a_net_wm_name, XA_WM_NAME }, type;
    for (int i = 0; i < 2; i++) {
        int fmt;
        unsigned long n, after;
        unsigned char *d = NULL;
        if (XGetWindowProperty(dpy, w, props[i], 0, 65536, False, AnyPropertyType, &type, &fmt,
                               &n, &after, &d) != Success || !d) continue;
        char *s = malloc(n * 2 + 1), *p = s;
        for (unsigned long j = 0; j < n; j++) /* STRING is Latin-1; others are taken as UTF-8 */
            if (type == XA_STRING && d[j] >= 0x80) { *p++ = 0xC0 | d[j] >> 6; *p++ = 0x80 | (d[j] & 63); }
            else *p++ = d[j];
        *p = 0;
        XFree(d);
        return s;
    }
    return NULL;
}

/* The children of w, bottom of the stacking order first (XFree them); NULL if none or gone. */
static Window *children(Window w, unsigned *n)
{
    Window r, p, *c = NULL;
    if (!XQueryTree(dpy, w, &r, &p, &c, n)) { *n = 0; return NULL; }
    return c;
}

static Window parent_of(Window w)
{
    Window r, p = 0, *c = NULL;
    unsigned n;
    if (!w || !XQueryTree(dpy, w, &r, &p, &c, &n)) return 0;
    if (c) XFree(c);
    return p;
}

/* The ancestor of w (or w) that is a child of the root; 0 if w is gone. */
static Window toplevel(Window w)
{
    Window p;
    while (w && w != root) {
        if (!(p = parent_of(w))) return 0;
        if (p == root) return w;
        w = p;
    }
    return w;
}

/* Attributes of w and its outer top-left in root coordinates (border included); 0 if gone. */
static int geometry(Window w, XWindowAttributes *a, int *x, int *y)
{
    Window c;
    if (!w || !XGetWindowAttributes(dpy, w, a) || !XTranslateCoordinates(dpy, w, root, 0, 0, x, y, &c))
        return 0;
    *x -= a->border_width;
    *y -= a->border_width;
    return 1;
}

API HWND FindWindow(const WCHAR *lpClassName, const WCHAR *lpWindowName)
{
    char *cls = to_utf8(lpClassName), *name = to_utf8(lpWindowName);
    HWND found = 0;
    if (lock()) {
        unsigned n;
        Window *c = children(root, &n);
        for (int i = (int)n - 1; i >= 0 && !found; i--) { /* top of the stacking order first */
            char *t = name ? title(c[i]) : NULL;
            int ok = !name || (t && !strcmp(t, name));
            XClassHint ch = { NULL, NULL };
            if (ok && cls) {
                ok = XGetClassHint(dpy, c[i], &ch) && (!strcmp(ch.res_name, cls) || !strcmp(ch.res_class, cls));
                if (ch.res_name) XFree(ch.res_name);
                if (ch.res_class) XFree(ch.res_class);
            }
            if (ok) found = c[i];
            free(t);
        }
        if (c) XFree(c);
        unlock();
    }
    free(cls);
    free(name);
    return found;
}

API int GetWindowText(HWND hWnd, WCHAR *lpString, int nMaxCount)
{
    int n = 0;
    if (lpString && nMaxCount > 0) lpString[0] = 0;
    if (!lock()) return 0;
    Window top = toplevel(hWnd);
    char *t = top ? title(top) : NULL;
    if (t) n = to_utf16(t, lpString, nMaxCount);
    free(t);
    unlock();
    return n;
}

API int SetWindowText(HWND hWnd, const WCHAR *lpString)
{
    static const WCHAR empty[1] = { 0 };
    char *s = to_utf8(lpString ? lpString : empty);
    int ok = 0;
    if (lock()) {
        Window top = toplevel(hWnd);
        if (top) {
            size_t n = strlen(s), m = 0;
            char *latin = malloc(n + 1); /* WM_NAME is a STRING, Latin-1 */
            for (const unsigned char *p = (unsigned char *)s; *p; p++)
                if (*p < 0x80) latin[m++] = *p;
                else if (*p >= 0xC0) latin[m++] = (*p <= 0xC3 && (p[1] & 0xC0) == 0x80) ? (*p & 3) << 6 | (p[1] & 63) : '?';
            XChangeProperty(dpy, top, a_net_wm_name, a_utf8, 8, PropModeReplace, (unsigned char *)s, n);
            XChangeProperty(dpy, top, XA_WM_NAME, XA_STRING, 8, PropModeReplace, (unsigned char *)latin, m);
            XSync(dpy, False);
            ok = !xerr;
            free(latin);
        }
        unlock();
    }
    free(s);
    return ok;
}

/* WM_SYSCOMMAND SC_CLOSE (and WM_CLOSE) become WM_DELETE_WINDOW to the top-level window;
 * other messages are accepted and dropped. */
API int PostMessage(HWND hWnd, unsigned Msg, int wParam, int lParam)
{
    if (!lock()) return 0;
    Window top = toplevel(hWnd);
    if (top && (Msg == 0x10 || (Msg == 0x112 && (wParam & 0xFFF0) == 0xF060))) {
        XEvent e;
        memset(&e, 0, sizeof e);
        e.xclient.type = ClientMessage;
        e.xclient.window = top;
        e.xclient.message_type = a_protocols;
        e.xclient.format = 32;
        e.xclient.data.l[0] = a_delete;
        e.xclient.data.l[1] = CurrentTime;
        XSendEvent(dpy, top, False, NoEventMask, &e);
        XSync(dpy, False);
    }
    int ok = top && !xerr;
    unlock();
    return ok;
}

API intptr_t SendMessage(HWND hWnd, unsigned Msg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

API HWND GetDesktopWindow(void)
{
    HWND r = 0;
    if (lock()) { r = root; unlock(); }
    return r;
}

/* The window's rectangle in root coordinates and whether it is shown (viewable); 0 if gone,
 * with errno 6 (ERROR_INVALID_HANDLE), which Marshal.GetLastWin32Error reads. */
static int window_rect(HWND hWnd, RECT *r, int *shown)
{
    XWindowAttributes a;
    int x, y, ok = 0;
    if (lock()) {
        if ((ok = geometry(hWnd, &a, &x, &y))) {
            *shown = a.map_state == IsViewable;
            r->left = x;
            r->top = y;
            r->right = x + a.width + 2 * a.border_width;
            r->bottom = y + a.height + 2 * a.border_width;
        }
        unlock();
    }
    if (!ok) errno = 6;
    return ok;
}

/* An unmapped window counts as minimised, and as on Windows a minimised window is at -32000. */
API int GetWindowRect(HWND hWnd, RECT *lpRect)
{
    int shown;
    if (!window_rect(hWnd, lpRect, &shown)) return 0;
    if (!shown) {
        lpRect->right -= lpRect->left + 32000;
        lpRect->bottom -= lpRect->top + 32000;
        lpRect->left = lpRect->top = -32000;
    }
    return 1;
}

API int GetWindowPlacement(HWND hWnd, WINDOWPLACEMENT *p)
{
    int shown;
    if (!window_rect(hWnd, &p->rcNormalPosition, &shown)) return 0;
    p->flags = 0;
    p->showCmd = shown ? 1 : 2; /* Normal : Minimized */
    p->ptMinPosition.x = p->ptMinPosition.y = p->ptMaxPosition.x = p->ptMaxPosition.y = -1;
    return 1;
}

/* Calls lpEnumFunc for each top-level window, top of the stacking order first. */
API int EnumWindows(EnumWindowsProc lpEnumFunc, intptr_t lParam)
{
    unsigned n = 0;
    Window *list = NULL;
    if (!lock()) return 0;
    Window *c = children(root, &n);
    if (n) {
        list = malloc(n * sizeof *list);
        memcpy(list, c, n * sizeof *list);
    }
    if (c) XFree(c);
    unlock(); /* the callback calls back into this file */
    for (int i = (int)n - 1; i >= 0; i--)
        if (!lpEnumFunc(list[i], lParam)) break;
    free(list);
    return 1;
}

/* GW_HWNDFIRST 0, GW_HWNDLAST 1, GW_HWNDNEXT 2 (below), GW_HWNDPREV 3 (above), GW_CHILD 5. */
API HWND GetWindow(HWND hWnd, unsigned uCmd)
{
    HWND r = 0;
    Window parent, *c = NULL;
    unsigned n = 0, i;
    if (!lock()) return 0;
    if (uCmd == 5) {
        if ((c = children(hWnd, &n))) r = c[n - 1];
    } else if ((parent = parent_of(hWnd)) && (c = children(parent, &n))) {
        for (i = 0; i < n && c[i] != hWnd; i++) {}
        if (uCmd == 0) r = c[n - 1];
        else if (uCmd == 1) r = c[0];
        else if (uCmd == 2 && i < n && i > 0) r = c[i - 1];
        else if (uCmd == 3 && i + 1 < n) r = c[i + 1];
    }
    if (c) XFree(c);
    unlock();
    return r;
}

API int IsWindowVisible(HWND hWnd)
{
    XWindowAttributes a;
    int r = 0;
    if (lock()) {
        r = hWnd && XGetWindowAttributes(dpy, hWnd, &a) && a.map_state == IsViewable;
        unlock();
    }
    return r;
}

/* The pid of the X client that made the window (X-Resource); the thread id given is the pid. */
API unsigned GetWindowThreadProcessId(HWND hWnd, unsigned *lpdwProcessId)
{
    int pid = -1;
    if (lock()) {
        XResClientIdSpec spec = { hWnd, XRES_CLIENT_ID_PID_MASK };
        XResClientIdValue *ids = NULL;
        long n = 0;
        XWindowAttributes a;
        if (hWnd && XGetWindowAttributes(dpy, hWnd, &a) &&
            XResQueryClientIds(dpy, 1, &spec, &n, &ids) == Success) {
            for (long i = 0; i < n && pid < 0; i++) pid = XResGetClientPid(&ids[i]);
            XResClientIdsDestroy(n, ids);
        }
        unlock();
    }
    if (pid < 0) pid = 0;
    if (lpdwProcessId) *lpdwProcessId = pid;
    return pid;
}

/* Hiding or minimising unmaps the top-level window; any other command maps and raises it.
 * Returns whether it was visible before. */
API int ShowWindow(HWND hWnd, int nCmdShow)
{
    XWindowAttributes a;
    int was = 0;
    if (!lock()) return 0;
    Window top = toplevel(hWnd);
    if (top && XGetWindowAttributes(dpy, top, &a)) {
        was = a.map_state == IsViewable;
        if (nCmdShow == 0 || nCmdShow == 2 || nCmdShow == 6 || nCmdShow == 7 || nCmdShow == 11)
            XUnmapWindow(dpy, top);
        else
            XMapRaised(dpy, top);
        XSync(dpy, False);
    }
    unlock();
    return was;
}

API int SetForegroundWindow(HWND hWnd)
{
    int ok = 0;
    if (lock()) {
        Window top = toplevel(hWnd);
        if (top) {
            XRaiseWindow(dpy, top);
            XSync(dpy, False);
            ok = !xerr;
        }
        unlock();
    }
    return ok;
}

/* ---- bitmaps and DCs ---- */

static GpBitmap *new_bitmap(int w, int h, int format)
{
    GpBitmap *b = NULL;
    if (w <= 0 || h <= 0 || GdipCreateBitmapFromScan0(w, h, 0, format, NULL, &b) != 0) return NULL;
    return b;
}

/* Copies the screen rectangle (sx, sy, w, h) into bitmap b at (dx, dy), clipped to both. */
static int copy_screen(GpBitmap *b, int dx, int dy, int sx, int sy, int w, int h)
{
    unsigned bw = 0, bh = 0;
    int sw = DisplayWidth(dpy, DefaultScreen(dpy)), sh = DisplayHeight(dpy, DefaultScreen(dpy));
    GdipGetImageWidth(b, &bw);
    GdipGetImageHeight(b, &bh);
    if (sx < 0) { dx -= sx; w += sx; sx = 0; }
    if (sy < 0) { dy -= sy; h += sy; sy = 0; }
    if (dx < 0) { sx -= dx; w += dx; dx = 0; }
    if (dy < 0) { sy -= dy; h += dy; dy = 0; }
    if (w > sw - sx) w = sw - sx;
    if (h > sh - sy) h = sh - sy;
    if (w > (int)bw - dx) w = bw - dx;
    if (h > (int)bh - dy) h = bh - dy;
    if (w <= 0 || h <= 0) return 1;
    XImage *img = XGetImage(dpy, root, sx, sy, w, h, AllPlanes, ZPixmap);
    if (!img) return 0;
    GpRect r = { dx, dy, w, h };
    BitmapData d;
    int ok = GdipBitmapLockBits(b, &r, ImageLockModeWrite, PixelFormat32bppARGB, &d) == 0;
    for (int y = 0; ok && y < h; y++) {
        uint32_t *row = (uint32_t *)((char *)d.Scan0 + (intptr_t)y * d.Stride);
        for (int x = 0; x < w; x++) /* Xvfb's 24-bit visual is 0xRRGGBB, as GDI+ wants */
            row[x] = 0xFF000000 | (img->bits_per_pixel == 32
                ? ((uint32_t *)(img->data + y * img->bytes_per_line))[x] : XGetPixel(img, x, y));
    }
    if (ok) GdipBitmapUnlockBits(b, &d);
    XDestroyImage(img);
    return ok;
}

/* A window DC: a GpGraphics on the window (0 means the whole screen). */
static HANDLE window_dc(HWND hWnd)
{
    GpGraphics *g = NULL;
    XWindowAttributes a;
    if (!lock()) return NULL;
    Window w = hWnd ? hWnd : root;
    if (XGetWindowAttributes(dpy, w, &a) && GdipCreateFromXDrawable_linux(w, dpy, &g) == 0 && g)
        add(g, WINDC)->win = w;
    unlock();
    return g;
}

API HANDLE GetDC(HWND hWnd) { return window_dc(hWnd); }
API HANDLE GetWindowDC(HWND hWnd) { return window_dc(hWnd); }

API int ReleaseDC(HWND hWnd, HANDLE hDC)
{
    if (!lock()) return 0;
    Obj *o = find(hDC, WINDC);
    int ok = o != NULL;
    if (o) drop(o);
    XFlush(dpy); /* sends what was drawn through Graphics.FromHdc */
    unlock();
    return ok;
}

API HANDLE CreateCompatibleDC(HANDLE hdc)
{
    if (!lock()) return NULL;
    Obj *o = add(NULL, MEMDC);
    o->h = o;
    unlock();
    return o;
}

API HANDLE CreateCompatibleBitmap(HANDLE hdc, int nWidth, int nHeight)
{
    if (!lock()) return NULL;
    GpBitmap *b = new_bitmap(nWidth, nHeight, PixelFormat32bppRGB);
    if (b) add(b, BITMAP);
    unlock();
    return b;
}

/* Selects a bitmap into a memory DC; returns the one selected before (0 at first). */
API HANDLE SelectObject(HANDLE hdc, HANDLE hgdiobj)
{
    HANDLE old = NULL;
    if (!lock()) return NULL;
    Obj *o = find(hdc, MEMDC);
    if (o) { old = o->sel; o->sel = hgdiobj; }
    unlock();
    return old;
}

/* SRCCOPY from a window DC into the bitmap selected into a memory DC: the screen's pixels. */
API int BitBlt(HANDLE hdcDest, int nXDest, int nYDest, int nWidth, int nHeight,
               HANDLE hdcSrc, int nXSrc, int nYSrc, int dwRop)
{
    XWindowAttributes a;
    int x = 0, y = 0, ok = 0;
    if (!lock()) return 0;
    Obj *d = find(hdcDest, MEMDC), *s = find(hdcSrc, WINDC);
    if (d && d->sel && s && (dwRop & ~0x40000000) == 0x00CC0020 && /* SRCCOPY, maybe CAPTUREBLT */
        (s->win == root || geometry(s->win, &a, &x, &y)))
        ok = copy_screen(d->sel, nXDest, nYDest, x + nXSrc, y + nYSrc, nWidth, nHeight);
    unlock();
    return ok;
}

/* Copies a shown window's pixels (as on the screen) into the bitmap selected into hdcBlt. */
API int PrintWindow(HWND hWnd, HANDLE hdcBlt, unsigned nFlags)
{
    XWindowAttributes a;
    int x, y, ok = 0;
    if (!lock()) return 0;
    Obj *d = find(hdcBlt, MEMDC);
    if (d && d->sel && geometry(hWnd, &a, &x, &y) && a.map_state == IsViewable)
        ok = copy_screen(d->sel, 0, 0, x, y, a.width + 2 * a.border_width, a.height + 2 * a.border_width);
    unlock();
    return ok;
}

API int DeleteDC(HANDLE hdc)
{
    if (!lock()) return 0;
    Obj *o = find(hdc, MEMDC);
    int ok = o || (o = find(hdc, WINDC));
    if (o) drop(o);
    unlock();
    return ok;
}

/* Frees a bitmap from CreateCompatibleBitmap. Cursor and icon images are shared and kept. */
API int DeleteObject(HANDLE hObject)
{
    if (!lock()) return 0;
    Obj *o = find(hObject, -1);
    int ok = o && o->kind != MEMDC && o->kind != WINDC;
    if (o && o->kind == BITMAP) drop(o);
    unlock();
    return ok;
}

/* ---- cursor and icons ---- */

/* The pointer's position and a bitmap of its image. The last few images are kept (keyed by
 * the XFixes cursor serial) and older ones freed, since callers never free hCursor. */
API int GetCursorInfo(CURSORINFO *pci)
{
    Window r, c;
    int x, y, wx, wy, ok = 0;
    unsigned mask;
    if (!lock()) return 0;
    XFixesCursorImage *ci = XFixesGetCursorImage(dpy);
    if (ci && XQueryPointer(dpy, root, &r, &c, &x, &y, &wx, &wy, &mask)) {
        Obj *o = NULL, *last = NULL;
        int count = 0;
        for (Obj *p = objs; p; p = p->next)
            if (p->kind == CURSOR) {
                if (p->serial == ci->cursor_serial) o = p;
                last = p;
                count++;
            }
        GpBitmap *b;
        if (!o && (b = new_bitmap(ci->width, ci->height, PixelFormat32bppARGB))) {
            GpRect rect = { 0, 0, ci->width, ci->height };
            BitmapData d;
            if (GdipBitmapLockBits(b, &rect, ImageLockModeWrite, PixelFormat32bppARGB, &d) == 0) {
                for (int i = 0; i < ci->width * ci->height; i++) {
                    uint32_t p = ci->pixels[i], al = p >> 24; /* premultiplied: undo it */
                    if (al && al < 255)
                        p = al << 24 | ((p >> 16 & 255) * 255 / al) << 16 | ((p >> 8 & 255) * 255 / al) << 8 | (p & 255) * 255 / al;
                    ((uint32_t *)((char *)d.Scan0 + (i / ci->width) * d.Stride))[i % ci->width] = p;
                }
                GdipBitmapUnlockBits(b, &d);
            }
            if (count >= 4) drop(last);
            o = add(b, CURSOR);
            o->serial = ci->cursor_serial;
            o->xhot = ci->xhot;
            o->yhot = ci->yhot;
        }
        if (o) {
            pci->flags = 1; /* CURSOR_SHOWING */
            pci->hCursor = o->h;
            pci->ptScreenPos.x = x;
            pci->ptScreenPos.y = y;
            ok = 1;
        }
    }
    if (ci) XFree(ci);
    unlock();
    return ok;
}

API int GetIconInfo(HANDLE hIcon, ICONINFO *piconinfo)
{
    if (!lock()) return 0;
    Obj *o = find(hIcon, CURSOR);
    if (!o) o = find(hIcon, ICON);
    if (o) {
        piconinfo->fIcon = o->kind == ICON;
        piconinfo->xHotspot = o->xhot;
        piconinfo->yHotspot = o->yhot;
        piconinfo->hbmMask = piconinfo->hbmColor = NULL;
    }
    unlock();
    return o != NULL;
}

/* Any stock icon: one plain 32x32 picture of a window (grey frame, blue title bar, white body). */
API HANDLE LoadIcon(HANDLE hInstance, HANDLE lpIconName)
{
    static GpBitmap *icon;
    if (!lock()) return NULL;
    if (!icon && (icon = new_bitmap(32, 32, PixelFormat32bppARGB))) {
        GpRect rect = { 0, 0, 32, 32 };
        BitmapData d;
        if (GdipBitmapLockBits(icon, &rect, ImageLockModeWrite, PixelFormat32bppARGB, &d) == 0) {
            for (int y = 0; y < 32; y++)
                for (int x = 0; x < 32; x++)
                    ((uint32_t *)((char *)d.Scan0 + y * d.Stride))[x] =
                        x < 2 || y < 2 || x > 29 || y > 29 ? 0xFF606060 : y < 9 ? 0xFF2060C0 : 0xFFFFFFFF;
            GdipBitmapUnlockBits(icon, &d);
        }
        Obj *o = add(icon, ICON);
        o->xhot = o->yhot = 16;
    }
    unlock();
    return icon;
}
