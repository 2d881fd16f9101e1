using System;
using System.Runtime.InteropServices;

namespace WebInstaller
{
    class MsiInstaller
    {
        /// <summary>
        /// Base levels 0 to 5 are alternatives, while 0x20 and above are flags that may be ORed
        /// onto a base level.
        /// </summary>
        private enum INSTALLUILEVEL
        {
            INSTALLUILEVEL_NOCHANGE = 0,      // UI level is unchanged
            INSTALLUILEVEL_DEFAULT = 1,       // default UI is used
            INSTALLUILEVEL_NONE = 2,          // completely silent installation            
            INSTALLUILEVEL_BASIC = 3,         // simple progress and error handling
            INSTALLUILEVEL_REDUCED = 4,       // authored UI, wizard dialogs suppressed
            INSTALLUILEVEL_FULL = 5,          // authored UI with wizards, progress, errors            
            INSTALLUILEVEL_ENDDIALOG = 0x80,  // display success/failure dialog at end of install            
            INSTALLUILEVEL_PROGRESSONLY = 0x40, // display only progress dialog            
            INSTALLUILEVEL_HIDECANCEL = 0x20, // do not display the cancel button in basic UI            
            INSTALLUILEVEL_SOURCERESONLY = 0x100 // force display of source resolution even if quiet
        }

        [DllImport("msi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint MsiInstallProduct(string packagePath, string commandLine);

        [DllImport("msi.dll", SetLastError = true)]
        private static extern int MsiSetInternalUI(INSTALLUILEVEL dwUILevel, ref IntPtr phWnd);

        /// <summary>
        /// Blocks until the package finishes. Returns true only for a zero result, so any non-zero
        /// code, including a success that asks for a reboot, counts as failure.
        /// </summary>
        public static bool Install(string msiPath)
        {
            IntPtr windowHandle = IntPtr.Zero;
            // Must precede the install call for the silent level to apply. The zero handle sets no
            // owner window, and the previous level returned is discarded.
            MsiSetInternalUI(INSTALLUILEVEL.INSTALLUILEVEL_NONE, ref windowHandle);
            var result = MsiInstallProduct(msiPath, string.Empty);
            return result == 0;
        }
    }
}
