/*
 * Handler signature for events that pass a VirtualDesktopEventArgs, such as
 * VirtualDesktopNameChanged.
 */
namespace SharpDesktop
{
    public delegate void VirtualDesktopEventHandler(object sender, VirtualDesktopEventArgs e);
}
