/*
 * Maps selected installer error codes to translated messages. GetErrorMessage returns null for
 * every other code, so MainViewModel.OnFailed falls back to the engine's message.
 */
using System.Collections.Generic;
using Setup.Wix.Bootstrapper.Localization;

namespace Setup.Wix.Bootstrapper
{
    public static class WixErrors
    {
        /// <summary>
        /// The negative values are HRESULTs wrapping Win32 codes: -2147024784 is 0x80070070, code
        /// 112, and -2147023278 is 0x80070652, code 1618.
        /// </summary>
        public const int ERROR_INSTALL_ALREADY_RUNNING = -2147023278;
        public const int ERROR_DISK_FULL = -2147024784;
        public const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        /// <summary>
        /// The translated strings are read once, when the class is first used. A UI culture change
        /// after that does not change them.
        /// </summary>
        private static readonly IDictionary<int, string> CustomErrorMessages = new Dictionary<int, string> {
            { ERROR_DISK_FULL, SetupTranslations.Message_InsufficientDiskSpace },
            { ERROR_INSTALL_ALREADY_RUNNING, SetupTranslations.Message_InstallAlreadyInProgress }
        };

        public static string? GetErrorMessage(int errorCode)
        {
            if (!CustomErrorMessages.ContainsKey(errorCode))
                return null;

            return CustomErrorMessages[errorCode];
        }
    }
}
