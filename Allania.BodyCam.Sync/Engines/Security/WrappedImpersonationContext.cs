using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Allania.BodyCam.Sync.Engines.Security
{
    /// <summary>
    /// Runs the calling thread as another Windows account, for access to the file server, until
    /// it is disposed.
    /// </summary>
    public class WrappedImpersonationContext : IDisposable
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        private readonly string _domain;
        private readonly string _username;
        private readonly string _password;
        private WindowsImpersonationContext _context;
        private IntPtr _token;

        public WrappedImpersonationContext(string domain, string username, string password)
        {
            _domain = domain;
            _username = username;
            _password = password;
        }

        public void Enter()
        {
            if (!LogonUser(_username, _domain, _password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out _token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            _context = WindowsIdentity.Impersonate(_token);
        }

        /// <summary>
        /// Returns the thread to its own account and closes the logon token.
        /// </summary>
        public void Dispose()
        {
            // Disposing the impersonation context undoes it.
            _context?.Dispose();
            _context = null;
            if (_token != IntPtr.Zero)
            {
                CloseHandle(_token);
                _token = IntPtr.Zero;
            }
        }
    }
}
