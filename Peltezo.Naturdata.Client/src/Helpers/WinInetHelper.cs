/*
 * Calls WinInet's InternetSetOption with fixed option codes; SetOption marshals an optional
 * integer into a 4-byte unmanaged buffer, or passes a null pointer and zero length when there is
 * none, and frees the buffer after the call.
 */
using System;
using System.Runtime.InteropServices;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class WinInetHelper
	{
		#region Methods

		public static bool SuppressCookiePersist()
		{
			return SetOption(81, 3);
		}

		public static bool EndBrowserSession()
		{
			return SetOption(42, null);
		}

		private static bool SetOption(int settingCode, int? option)
		{
			var optionPtr = IntPtr.Zero;
			var size = 0;
			if (option.HasValue)
			{
				size = 4;
				optionPtr = Marshal.AllocCoTaskMem(size);
				Marshal.WriteInt32(optionPtr, option.Value);
			}

			// The first argument 0 passes no internet handle.
			var success = InternetSetOption(0, settingCode, optionPtr, size);
			if (optionPtr != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(optionPtr);
			}

			return success;
		}

		#endregion

		#region External

		[DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool InternetSetOption(int hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

		#endregion
	}
}
