/*
 * Carries the VirtualDesktop that an event concerns in a read-only property; VirtualDesktop raises
 * VirtualDesktopNameChanged with one that holds itself after its name is set.
 */
using System;

namespace SharpDesktop
{
    public class VirtualDesktopEventArgs : EventArgs
    {
        #region Members

        private VirtualDesktop _vd;

        #endregion Members

        #region Constructors

        public VirtualDesktopEventArgs(VirtualDesktop vd)
        {
            this._vd = vd;
        }

        #endregion Constructors

        #region Properties

        public VirtualDesktop VirtualDesktop
        {
            get
            {
                return _vd;
            }
        }

        #endregion Properties
    }
}
