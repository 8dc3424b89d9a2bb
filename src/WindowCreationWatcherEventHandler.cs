/*
 * Handler signature for events that pass a WindowCreationWatcherEventArgs.
 */
namespace SharpDesktop
{
    public delegate void WindowCreationWatcherEventHandler(object sender, WindowCreationWatcherEventArgs e);
}
