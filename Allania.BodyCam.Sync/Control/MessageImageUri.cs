/*
 * Holds pack URIs for three 32-pixel icons in this assembly's Icons folder, built once as static
 * read-only fields that every caller shares.
 */
using System;

namespace Allania.BodyCam.Sync.Control
{
    /// <summary>
    /// The images that a MessageDialog shows beside its message.
    /// </summary>
    public static class MessageImageUri
    {
        /// <summary>
        /// The application pack form with ";component" names a resource compiled into the
        /// Allania.BodyCam.Sync assembly, so each icon file must be built as a Resource at that
        /// path.
        /// </summary>
        public static readonly Uri Success = new Uri("pack://application:,,,/Allania.BodyCam.Sync;component/Icons/success-32x32.png");
        public static readonly Uri Warning = new Uri("pack://application:,,,/Allania.BodyCam.Sync;component/Icons/warning-32x32.png");
        public static readonly Uri Error = new Uri("pack://application:,,,/Allania.BodyCam.Sync;component/Icons/error-32x32.png");
    }
}
