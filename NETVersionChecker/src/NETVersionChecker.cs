using System;
using Microsoft.Win32;
using System.Security;

public class NETVersionChecker
{
	//-----------------------------------------------------------------------
	//-----------------------------------------------------------------------
	private static void Main()
	{
		System.Console.WriteLine(GetLatestDOTNETVersion().FrameworkVersion);
		// The exit code is 1 whether or not a version was found, so callers must read the printed
		// line.
		System.Environment.Exit(1);
	}

	//-----------------------------------------------------------------------
	//-----------------------------------------------------------------------
	//
	//	Gets the latest .NET framework version the has been installed on the 
	// system.  If a value can't be found for any reason, "" is returned.  An
	// empty FrameworkVersion value tells the calling program to either not
	// bother checking the version on the target system, or to display an
	// error that the it can't find the proper .NET framework on the system.
	//
	//
	public static DOTNETVersionInfo  GetLatestDOTNETVersion()
	{
		DOTNETVersionInfo DOTNETInfo;

		DOTNETInfo.FrameworkVersion = "";		// ""tells executable to either skip check or
												// inform user that the framework wasn't found

		try
		{

			RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP", false);
			// A missing NDP key or denied access lands in the outer catch, leaving the empty
			// result.
			string[] subkeyNames = rk.GetSubKeyNames();
			// Every version subkey is searched for Full before any is searched for Client, so a
			// Client entry is used only when no version has Full.
			string[] StandardTypeVal = {"Full", "Client"};

			bool foundVal = false;

			// loop to see which order will have "Full", "Client"

			for (int i = 0; i < StandardTypeVal.Length && foundVal == false; i++)
			{
				// loop to go through subkeys

				for (int j = subkeyNames.Length - 1; j >= 0 && foundVal == false; j--)
				{
					// A version subkey that can't be opened or read is skipped and the search goes
					// on; the empty catch keeps one bad entry from ending the scan.
					try
					{
						RegistryKey rk2 = Registry.LocalMachine.OpenSubKey(
							@"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + subkeyNames[j], false);

						string[] subkeyNames2 = rk2.GetSubKeyNames();

						for (int k = 0; k < subkeyNames2.Length; k++)
						{
							if (subkeyNames2[k].Equals(StandardTypeVal[i]) == true)
							{
								// The result reads as version;profile, and a missing Version value
								// gives 0 before the semicolon.
								DOTNETInfo.FrameworkVersion = rk2.OpenSubKey(subkeyNames2[k]).
									GetValue("Version", 0).ToString() + ";" + subkeyNames2[k];
								foundVal = true;
								break;
							}
						}
					}
					catch {}
				}
			}
		}
		catch (Exception e)
		{
			string ErrorMessage = "Error occured:" + e.Message;

			if (e is SecurityException)
			{
				ErrorMessage += "\n Unable to find .NET Framework version. \n " +
					"The user does not have the permissions required to access the registry key:\n" +
					"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";
			}
		}

		return DOTNETInfo;
	}

	public struct DOTNETVersionInfo
	{
		public string FrameworkVersion;
	}
}
