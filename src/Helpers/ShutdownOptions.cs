/*
 * Static power and session actions: lock, disconnect the remote session, sleep, log off, restart
 * and power off. Sleep, Reboot and Shutdown first call EnableShutdownPrivilege, which turns on
 * SeShutdownPrivilege in the process token through OpenProcessToken, LookupPrivilegeValue and
 * AdjustTokenPrivileges. LogOff and the lock and disconnect actions skip that step. Each method
 * discards the Boolean its native call returns, so the caller gets no result.
 */
using System;
using System.Runtime.InteropServices;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// The power and session actions of the shutdown buttons. Each one acts at once, without a
    /// prompt.
    /// </summary>
    public static class ShutdownOptions
    {
        private const uint EWX_LOGOFF = 0x00000000;
        private const uint EWX_REBOOT = 0x00000002;
        private const uint EWX_POWEROFF = 0x00000008;
        /// <summary>
        /// OR-ed into every ExitWindowsEx call, so processes that stop responding are ended rather
        /// than holding up the logoff or shutdown.
        /// </summary>
        private const uint EWX_FORCEIFHUNG = 0x00000010;
        /// <summary>
        /// Only the planned flag is passed as the reason, with no major or minor reason code.
        /// </summary>
        private const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000;

        private const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const uint TOKEN_QUERY = 0x0008;
        private const uint SE_PRIVILEGE_ENABLED = 0x00000002;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        /// <summary>
        /// Selects the session of the calling process.
        /// </summary>
        private const int WTS_CURRENT_SESSION = -1;

        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        /// <summary>
        /// TOKEN_PRIVILEGES holding exactly one LUID_AND_ATTRIBUTES entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TOKEN_PRIVILEGES
        {
            /// <summary>
            /// Must be 1, because the struct has room for exactly one LUID and attributes pair
            /// after the count.
            /// </summary>
            public uint PrivilegeCount;
            public LUID Luid;
            public uint Attributes;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool LockWorkStation();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSDisconnectSession(IntPtr hServer, int sessionId, bool bWait);

        [DllImport("powrprof.dll", SetLastError = true)]
        private static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, out LUID lpLuid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLength, IntPtr previousState, IntPtr returnLength);

        public static void LockMyWorkStation()
        {
            LockWorkStation();
        }

        /// <summary>
        /// Disconnects the current (remote desktop) session, leaving it running on the server.
        /// </summary>
        public static void DisconnectTS()
        {
            // With bWait false, the call returns without waiting for the disconnect to finish.
            WTSDisconnectSession(WTS_CURRENT_SERVER_HANDLE, WTS_CURRENT_SESSION, false);
        }

        /// <summary>
        /// Suspends (not hibernates) the computer; suspending needs the shutdown privilege.
        /// </summary>
        public static void Sleep()
        {
            EnableShutdownPrivilege();
            // hibernate false gives sleep, and disableWakeEvent false leaves wake events able to
            // wake the machine.
            SetSuspendState(false, false, false);
        }

        public static void LogOff()
        {
            // No privilege step here, unlike Reboot and Shutdown.
            ExitWindowsEx(EWX_LOGOFF | EWX_FORCEIFHUNG, SHTDN_REASON_FLAG_PLANNED);
        }

        public static void Reboot()
        {
            EnableShutdownPrivilege();
            ExitWindowsEx(EWX_REBOOT | EWX_FORCEIFHUNG, SHTDN_REASON_FLAG_PLANNED);
        }

        public static void Shutdown()
        {
            EnableShutdownPrivilege();
            ExitWindowsEx(EWX_POWEROFF | EWX_FORCEIFHUNG, SHTDN_REASON_FLAG_PLANNED);
        }

        /// <summary>
        /// Enables SeShutdownPrivilege in this process's token; ExitWindowsEx and SetSuspendState
        /// fail without it.
        /// </summary>
        private static void EnableShutdownPrivilege()
        {
            IntPtr token;
            // If the token cannot be opened, the method returns quietly and the caller still makes
            // its power call.
            if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
            {
                return;
            }

            TOKEN_PRIVILEGES privileges = new TOKEN_PRIVILEGES();
            privileges.PrivilegeCount = 1;
            privileges.Attributes = SE_PRIVILEGE_ENABLED;
            // The out parameter writes the LUID straight into the struct field that
            // AdjustTokenPrivileges reads.
            if (LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, out privileges.Luid))
            {
                // A zero buffer length and null pointers mean the previous privilege state is not
                // returned.
                AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero);
            }
            // Runs whether or not the lookup succeeded, so the token opened above is always
            // released.
            CloseHandle(token);
        }
    }
}
