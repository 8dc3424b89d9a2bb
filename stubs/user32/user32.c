/*
 * Stand-in for user32.dll, the Windows window manager's library, on the X server that DISPLAY
 * names, through libX11. It is built to libuser32.so beside SharpDesktop.exe, where Mono finds it
 * for DllImport("user32.dll"), and holds only the calls that src/NativeCalls/User32.cs imports.
 *
 * A window handle is an X window id; the top-level windows are the root window's children, in
 * X's stacking order. No window contents are drawn (PrintWindow) and no window has a class icon
 * (GetClassLongPtr). X errors of this library's own connection are ignored (a window may go at
 * any time); others are handed to the error handler that was set before, Mono's.
 */
#include <X11/Xlib.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>

#define GW_HWNDNEXT 2
#define GW_CHILD 5
#define GWL_EXSTYLE (-20)
#define WS_EX_TOOLWINDOW 0x00000080
#define SW_HIDE 0
#define SW_SHOW 5
#define SW_RESTORE 9
#define WM_PAINT 0x000F
#define ICONIC_STATE 3

typedef int (*EnumWindowsProc)(Window hWnd, intptr_t lParam);

typedef struct
{
    int left;
    int top;
    int right;
    int bottom;
} RECT;

static Display *display;
static pthread_mutex_t displayLock = PTHREAD_MUTEX_INITIALIZER;
static XErrorHandler previousHandler;

static int HandleError(Display *d, XErrorEvent *e)
{
    if (d == display || previousHandler == NULL)
    {
        return 0;
    }
    return previousHandler(d, e);
}

/* Takes the connection for one call, which Leave gives back; NULL where there is no X server. */
static Display *Enter(void)
{
    XErrorHandler current;

    pthread_mutex_lock(&displayLock);
    if (display == NULL)
    {
        display = XOpenDisplay(NULL);
    }
    current = XSetErrorHandler(HandleError);
    if (current != HandleError)
    {
        previousHandler = current;
    }
    if (display == NULL)
    {
        pthread_mutex_unlock(&displayLock);
    }
    return display;
}

/* Waits until the server has done what was asked (so its errors reach HandleError now) and gives the connection back. */
static void Leave(void)
{
    XSync(display, False);
    pthread_mutex_unlock(&displayLock);
}

/* The top-level windows, the bottom one first; to be freed with XFree. */
static Window *TopLevelWindows(unsigned int *count)
{
    Window root, parent, *children = NULL;

    if (!XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, count))
    {
        *count = 0;
    }
    return children;
}

static int Viewable(Window w)
{
    XWindowAttributes a;

    return XGetWindowAttributes(display, w, &a) && a.map_state == IsViewable;
}

/* A property's items (NULL where it has none, else to be freed with XFree); 8-bit ones end in a 0. */
static unsigned char *GetProperty(Window w, const char *name, unsigned long *count)
{
    Atom type;
    int format;
    unsigned long after;
    unsigned char *data = NULL;

    *count = 0;
    if (XGetWindowProperty(display, w, XInternAtom(display, name, False), 0, 65536, False, AnyPropertyType,
            &type, &format, count, &after, &data) != Success)
    {
        return NULL;
    }
    return data;
}

static int HasAtom(Window w, const char *property, const char *atom)
{
    unsigned long count, i;
    int found = 0;
    Atom wanted = XInternAtom(display, atom, False);
    Atom *atoms = (Atom *)GetProperty(w, property, &count);

    for (i = 0; i < count; i++)
    {
        found |= atoms[i] == wanted;
    }
    if (atoms != NULL)
    {
        XFree(atoms);
    }
    return found;
}

/* The window's title, _NET_WM_NAME or else WM_NAME; NULL where it has none, else to be freed with XFree. */
static char *GetTitle(Window w)
{
    unsigned long count;
    char *title = (char *)GetProperty(w, "_NET_WM_NAME", &count);

    if (title == NULL)
    {
        title = (char *)GetProperty(w, "WM_NAME", &count);
    }
    return title;
}

int EnumWindows(EnumWindowsProc callback, intptr_t lParam)
{
    unsigned int count, i;
    Window *windows;

    if (Enter() == NULL)
    {
        return 0;
    }
    windows = TopLevelWindows(&count);
    Leave();
    // The callback may call in again, so the connection is not held while it runs
    for (i = count; i > 0 && callback(windows[i - 1], lParam); i--)
    {
    }
    if (windows != NULL)
    {
        XFree(windows);
    }
    return 1;
}

Window GetWindow(Window hWnd, unsigned int cmd)
{
    unsigned int count, i;
    Window below = 0, *windows;

    if (Enter() == NULL)
    {
        return 0;
    }
    windows = TopLevelWindows(&count);
    // Of the desktop (root) window, only the topmost child is asked for
    if (cmd == GW_CHILD && hWnd == DefaultRootWindow(display) && count > 0)
    {
        below = windows[count - 1];
    }
    for (i = 1; cmd == GW_HWNDNEXT && i < count; i++)
    {
        if (windows[i] == hWnd)
        {
            below = windows[i - 1];
        }
    }
    if (windows != NULL)
    {
        XFree(windows);
    }
    Leave();
    return below;
}

/* With no window manager nothing else gives focus, so the topmost viewable window stands for the foreground. */
Window GetForegroundWindow(void)
{
    unsigned int count, i;
    Window foreground = 0, *windows;

    if (Enter() == NULL)
    {
        return 0;
    }
    windows = TopLevelWindows(&count);
    for (i = count; i > 0 && foreground == 0; i--)
    {
        if (Viewable(windows[i - 1]))
        {
            foreground = windows[i - 1];
        }
    }
    if (windows != NULL)
    {
        XFree(windows);
    }
    Leave();
    return foreground;
}

int SetForegroundWindow(Window hWnd)
{
    XWindowAttributes a;
    int exists;

    if (Enter() == NULL)
    {
        return 0;
    }
    exists = XGetWindowAttributes(display, hWnd, &a);
    XRaiseWindow(display, hWnd);
    if (exists && a.map_state == IsViewable)
    {
        XSetInputFocus(display, hWnd, RevertToPointerRoot, CurrentTime);
    }
    Leave();
    return exists;
}

Window GetDesktopWindow(void)
{
    Window root;

    if (Enter() == NULL)
    {
        return 0;
    }
    root = DefaultRootWindow(display);
    Leave();
    return root;
}

Window GetParent(Window hWnd)
{
    Window root = 0, parent = 0, *children = NULL;
    unsigned int count;

    if (Enter() == NULL)
    {
        return 0;
    }
    if (XQueryTree(display, hWnd, &root, &parent, &children, &count) && children != NULL)
    {
        XFree(children);
    }
    Leave();
    return parent == root ? 0 : parent;
}

int IsWindow(Window hWnd)
{
    XWindowAttributes a;
    int exists;

    if (Enter() == NULL)
    {
        return 0;
    }
    exists = XGetWindowAttributes(display, hWnd, &a) != 0;
    Leave();
    return exists;
}

int IsWindowVisible(Window hWnd)
{
    int visible;

    if (Enter() == NULL)
    {
        return 0;
    }
    visible = Viewable(hWnd);
    Leave();
    return visible;
}

int IsIconic(Window hWnd)
{
    unsigned long count;
    long *state;
    int iconic;

    if (Enter() == NULL)
    {
        return 0;
    }
    state = (long *)GetProperty(hWnd, "WM_STATE", &count);
    iconic = count > 0 && state[0] == ICONIC_STATE;
    if (state != NULL)
    {
        XFree(state);
    }
    Leave();
    return iconic;
}

intptr_t GetWindowLongPtr(Window hWnd, int index)
{
    XWindowAttributes a;
    intptr_t style = 0;

    if (Enter() == NULL)
    {
        return 0;
    }
    if (XGetWindowAttributes(display, hWnd, &a))
    {
        // Mono marks a tool window as skipping the taskbar
        if (index == GWL_EXSTYLE && (a.override_redirect
                || HasAtom(hWnd, "_NET_WM_WINDOW_TYPE", "_NET_WM_WINDOW_TYPE_UTILITY")
                || HasAtom(hWnd, "_NET_WM_STATE", "_NET_WM_STATE_SKIP_TASKBAR")))
        {
            style = WS_EX_TOOLWINDOW;
        }
    }
    Leave();
    return style;
}

int GetWindowLong(Window hWnd, int index)
{
    return (int)GetWindowLongPtr(hWnd, index);
}

/* Styles are read off the window, not kept: the old value is returned and the new one left. */
int SetWindowLong(Window hWnd, int index, int value)
{
    return GetWindowLong(hWnd, index);
}

/* There is no compositor here to honour alpha. */
int SetLayeredWindowAttributes(Window hWnd, unsigned int key, unsigned char alpha, unsigned int flags)
{
    return IsWindow(hWnd);
}

int ShowWindow(Window hWnd, int cmd)
{
    int wasVisible;

    if (Enter() == NULL)
    {
        return 0;
    }
    wasVisible = Viewable(hWnd);
    if (cmd == SW_HIDE)
    {
        XUnmapWindow(display, hWnd);
    }
    else if (cmd == SW_SHOW || cmd == SW_RESTORE)
    {
        XMapWindow(display, hWnd);
    }
    Leave();
    return wasVisible;
}

int GetWindowRect(Window hWnd, RECT *rect)
{
    XWindowAttributes a;
    int exists;

    if (Enter() == NULL)
    {
        return 0;
    }
    exists = XGetWindowAttributes(display, hWnd, &a);
    if (exists)
    {
        rect->left = a.x;
        rect->top = a.y;
        rect->right = a.x + a.width;
        rect->bottom = a.y + a.height;
    }
    Leave();
    return exists;
}

int MoveWindow(Window hWnd, int x, int y, int width, int height, int repaint)
{
    if (Enter() == NULL)
    {
        return 0;
    }
    XMoveResizeWindow(display, hWnd, x, y, width, height);
    Leave();
    return IsWindow(hWnd);
}

/* Moves and resizes the window and stacks it directly below insertAfter. */
int SetWindowPos(Window hWnd, Window insertAfter, int x, int y, int width, int height, unsigned int flags)
{
    XWindowChanges changes;

    if (Enter() == NULL)
    {
        return 0;
    }
    changes.x = x;
    changes.y = y;
    changes.width = width;
    changes.height = height;
    changes.sibling = insertAfter;
    changes.stack_mode = Below;
    XConfigureWindow(display, hWnd, CWX | CWY | CWWidth | CWHeight | CWSibling | CWStackMode, &changes);
    Leave();
    return IsWindow(hWnd);
}

int GetWindowTextLength(Window hWnd)
{
    char *title;
    int length = 0;

    if (Enter() == NULL)
    {
        return 0;
    }
    title = GetTitle(hWnd);
    if (title != NULL)
    {
        length = strlen(title);
        XFree(title);
    }
    Leave();
    return length;
}

int GetWindowText(Window hWnd, char *text, int maxCount)
{
    char *title;
    int length = 0;

    if (maxCount <= 0 || Enter() == NULL)
    {
        return 0;
    }
    title = GetTitle(hWnd);
    if (title != NULL)
    {
        strncpy(text, title, maxCount - 1);
        length = strnlen(title, maxCount - 1);
        XFree(title);
    }
    text[length] = 0;
    Leave();
    return length;
}

/* Answers at once while the window exists: X windows do not hang their manager. */
intptr_t SendMessageTimeout(Window hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam,
    unsigned int flags, unsigned int timeout, intptr_t *result)
{
    *result = 0;
    return IsWindow(hWnd);
}

intptr_t SendMessage(Window hWnd, unsigned int msg, int wParam, int lParam)
{
    if (msg != WM_PAINT || Enter() == NULL)
    {
        return 0;
    }
    XClearArea(display, hWnd, 0, 0, 0, 0, True);
    Leave();
    return 0;
}

/* No window contents are drawn. */
int PrintWindow(Window hWnd, void *hdc, unsigned int flags)
{
    return 0;
}

/* No window has a class icon. */
intptr_t GetClassLongPtr(Window hWnd, int index)
{
    return 0;
}

int GetClassLong(Window hWnd, int index)
{
    return 0;
}
