using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Allania.BodyCam.Sync.Engines.Security
{
    /// <summary>
    /// Runs the calling thread as another Windows account, for access to the file server.
    /// </summary>
    public class WrappedImpersonationContext
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        private readonly string _domain;
        private readonly string _username;
        private readonly string _password;
        private WindowsImpersonationContext _context;

        public WrappedImpersonationContext(string domain, string username, string password)
        {
            _domain = domain;
            _username = username;
            _password = password;
        }

        public void Enter()
        {
            IntPtr token;
            if (!LogonUser(_username, _domain, _password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            _context = WindowsIdentity.Impersonate(token);
        }
    }
}
