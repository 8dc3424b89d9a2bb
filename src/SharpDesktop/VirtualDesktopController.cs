/*
 * Keeps a list of virtual desktops, each owning a set of managed windows, and switches between
 * them by showing one desktop's windows and hiding the current one's. A WindowCreationWatcher
 * feeds new windows into the current desktop and removes destroyed ones from the desktop that
 * holds them. Each of these events also writes or deletes a WindowRecovery backup file. The count
 * and names of desktops follow the Configuration, and the list is rebuilt whenever it raises
 * ConfigurationChanged. Most members lock _desktops, because watcher events arrive on the
 * watcher's own thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SharpDesktop
{
    public class VirtualDesktopController
    {
        WindowCreationWatcher _winWatch;
        List<VirtualDesktop> _desktops;
        VirtualDesktop _currentDesktop;
        Configuration _config;
        
        /// <summary>
        /// Order matters here. The desktops are built before _desktops[0] is read, which requires
        /// DesktopAmount of at least 1. The watcher starts only after _currentDesktop is set,
        /// because its handlers add to that desktop. In recovery mode, previously backed-up windows
        /// are shown again after watching has started.
        /// </summary>
        public VirtualDesktopController(Configuration config,bool recoveryMode)
        {
            _config = config;
            _config.ConfigurationChanged += new EventHandler(_config_ConfigurationChanged);
            _desktops = new List<VirtualDesktop>();
            InitializeVirtualDesktop();
            _currentDesktop = _desktops[0];
            
            _winWatch = new WindowCreationWatcher();
            _winWatch.WindowCreated += new WindowCreationWatcherEventHandler(_winWatch_WindowCreated);
            _winWatch.WindowDestroyed += new WindowCreationWatcherEventHandler(_winWatch_WindowDestroyed);
            _winWatch.StartWatching();
            if (recoveryMode)
            {
                WindowRecovery.RestoreWindows();
            }
            
        }

        /// <summary>
        /// The list is rebuilt under the lock, but this controller's own event is raised after the
        /// lock is released.
        /// </summary>
        void _config_ConfigurationChanged(object sender, EventArgs e)
        {
            lock (_desktops)
            {
                InitializeVirtualDesktop();
            }
            OnConfigurationChanged();
        }

        /// <summary>
        /// The backup is written before taking the lock. Every new window joins whichever desktop
        /// is current at that moment.
        /// </summary>
        void _winWatch_WindowCreated(object sender, WindowCreationWatcherEventArgs e)
        {
            WindowRecovery.BackupWindow(e.Window);
            lock (_desktops)
            {
                _currentDesktop.ManagedWindows.Add(e.Window);
                _currentDesktop.ReorganizeWindowOrder();
            }
        }
        /// <summary>
        /// Stops at the first desktop that holds the window.
        /// </summary>
        void _winWatch_WindowDestroyed(object sender, WindowCreationWatcherEventArgs e)
        {
            WindowRecovery.DeleteBackup(e.Window);
            lock (_desktops)
            {
                foreach (VirtualDesktop v in _desktops)
                {
                    if (v.ManagedWindows.Contains(e.Window))
                    {
                        v.ManagedWindows.Remove(e.Window);
                        v.ReorganizeWindowOrder();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Brings the list in line with DesktopAmount. When shrinking, it walks from the end,
        /// showing the windows of each removed desktop so none stay hidden. If the current desktop
        /// is removed, the previous one becomes current and is shown. Example: with 4 desktops, the
        /// current at index 3 and DesktopAmount 2, i=3 moves current to index 2; then i=2 moves it
        /// to index 1. When growing, each new desktop takes the name in the row with its index.
        /// </summary>
        void InitializeVirtualDesktop()
        {
            
            if (_config.DesktopAmount < _desktops.Count)
            {
                for (int i = _desktops.Count - 1; i >= _config.DesktopAmount; i--)
                {
                    if (_desktops[i] == _currentDesktop)
                    {
                        _currentDesktop = _desktops[i - 1];
                        _currentDesktop.ShowManagedWindows();
                    }
                    else
                    {
                        _desktops[i].ShowManagedWindows();
                    }
                    _desktops.Remove(_desktops[i]);
                }
            }
            else if (_config.DesktopAmount > _desktops.Count)
            {
                VirtualDesktop d;

                for (int i = _desktops.Count; i < _config.DesktopAmount; i++)
                {
                    d = new VirtualDesktop(_config.DesktopNames[i].DesktopName);
                    AddVirtualDesktop(d);
                }

            }
            // Renames by row index, which needs no more name rows than desktops.
            for (int i = 0; i < _config.DesktopNames.Rows.Count; i++)
            {
                _desktops[i].VirtualDesktopName = _config.DesktopNames[i].DesktopName;
            }

        }

        void OnConfigurationChanged()
        {
            if (ConfigurationChanged != null)
                ConfigurationChanged(this, EventArgs.Empty);
        }
        void OnVirtualDesktopChanged()
        {
            if (VirtualDesktopChanged != null)
                VirtualDesktopChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The duplicate check runs before taking the lock, and a repeat add throws
        /// VirtualDesktopAlreadyAddedException.
        /// </summary>
        public void AddVirtualDesktop(VirtualDesktop vd)
        {
            if (_desktops.Contains(vd))
            {
                throw new VirtualDesktopAlreadyAddedException(vd);
            }
            lock (_desktops)
            {
                _desktops.Add(vd);
            }
        }
        public SharpWindow FindManagedWindowByHandle(IntPtr hWnd)
        {
            SharpWindow window;

            lock (_desktops)
            {
                foreach (VirtualDesktop vd in _desktops)
                {
                    if((window = vd.FindManagedWindowByHandle(hWnd)) != null)
                    {
                        return window;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first desktop with an equal name, or null. This method does not take the
        /// lock.
        /// </summary>
        public VirtualDesktop FindVirtualDesktopByName(string name)
        {
            foreach (VirtualDesktop vd in _desktops)
            {
                if (vd.VirtualDesktopName == name)
                {
                    return vd;
                }
            }
            return null;
        }
        public VirtualDesktop FindVirtualDesktopByManagedWindow(SharpWindow w)
        {
            lock (_desktops)
            {
                foreach (VirtualDesktop vd in _desktops)
                {
                    if (vd.ManagedWindows.Contains(w))
                    {
                        return vd;
                    }
                }
            }
            return null;
        }
        public VirtualDesktop[] GetVirtualDesktopArray()
        {
            return _desktops.ToArray();
        }
        /// <summary>
        /// The number is 1-based (the second desktop gives 2). A desktop not in the list gives -1.
        /// </summary>
        public int GetDesktopNumber(VirtualDesktop vd)
        {
            VirtualDesktop[] desktops = GetVirtualDesktopArray();
            for (int i = 0; i < desktops.Length; i++)
            {
                if (desktops[i] == vd)
                {
                    return i + 1;
                }   
            }
            return -1;
        }
        /// <summary>
        /// An unknown name is silently ignored.
        /// </summary>
        public void RemoveVirtualDesktop(string name)
        {
            VirtualDesktop vd = FindVirtualDesktopByName(name);
            if (vd != null)
            {
                RemoveVirtualDesktop(vd);
            }
        }
        /// <summary>
        /// Only takes the desktop out of the list; its windows and _currentDesktop are left as they
        /// are.
        /// </summary>
        public void RemoveVirtualDesktop(VirtualDesktop vd)
        {
            if (vd == null)
            {
                throw new ArgumentNullException();
            }
            lock (_desktops)
            {
                _desktops.Remove(vd);
            }
        }
        /// <summary>
        /// The watcher stops first so no window is added while the others are shown. The current
        /// desktop is skipped because its windows are already visible. Afterwards all backup files
        /// are deleted.
        /// </summary>
        public void RestoreDesktop()
        {
            _winWatch.StopWatching();
            lock (_desktops)
            {
                foreach (VirtualDesktop vd in _desktops)
                {
                    if (vd != _currentDesktop)
                    {
                        vd.ShowManagedWindows();
                    }
                }
            }
            WindowRecovery.ClearAllBackups();
        }
        /// <summary>
        /// Asking for the current desktop returns with no event. A desktop not in the list throws.
        /// The target is shown before the old one is hidden, and the event fires outside the lock.
        /// </summary>
        public void ShowVirtualDesktop(VirtualDesktop vd)
        {
            
            if (vd == _currentDesktop)
            {
                return;
            }
            if (_desktops.Contains(vd) == false)
            {
                 throw new VirtualDesktopNotInControllerException(vd);
            }
            lock (_desktops)
            {
                vd.ShowManagedWindows();
                _currentDesktop.HideManagedWindows();
                _currentDesktop = vd;
            }
            OnVirtualDesktopChanged();
        }

        public WindowCreationWatcher WindowCreationWatcher
        {
            get
            {
                return _winWatch;
            }
        }
        public VirtualDesktop CurrentVirtualDesktop
        {
            get
            {
                return _currentDesktop;
            }
        }

        #region EventHandlers

        public event EventHandler ConfigurationChanged;
        public event EventHandler VirtualDesktopChanged;

        #endregion
    }
}
