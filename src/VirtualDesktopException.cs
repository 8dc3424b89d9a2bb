/*
 * Exceptions that carry the VirtualDesktop they concern along with the message. The two subclasses
 * fix the message for adding a desktop to a VirtualDesktopController twice and for a desktop
 * missing from a controller. Catch blocks can therefore tell the two cases apart by type, or catch
 * the base class to handle both.
 */
using System;

namespace SharpDesktop
{
    public class VirtualDesktopException : Exception
    {
        #region Members

        private VirtualDesktop _vd;

        #endregion Members

        #region Constructors

        public VirtualDesktopException(String message, VirtualDesktop vd)
            :
            base(message)
        {
            _vd = vd;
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

    public class VirtualDesktopAlreadyAddedException : VirtualDesktopException
    {
        public VirtualDesktopAlreadyAddedException(VirtualDesktop vd)
            : base("A virtual desktop cannot be added more than once to a VirtualDesktopController",
        vd)
        {

        }
    }

    public class VirtualDesktopNotInControllerException : VirtualDesktopException
    {
        public VirtualDesktopNotInControllerException(VirtualDesktop vd)
            : base("The VirtualDesktop in not in the controller", vd)
        {

        }
    }
}
