/*
 * Resolves a string SID to its account name and domain through advapi32. It first converts the
 * string to a binary SID, then calls LookupAccountSid, and retries once with larger buffers when
 * the first call reports them too small.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace InstallerCustomActions.Common.WindowsFeatures.MSMQ
{
	internal class WindowsRole
	{
		#region structs and imports
		/// <summary>
		/// Receives the account type from LookupAccountSid; the members count up from 1 to line up
		/// with the native enumeration.
		/// </summary>
		private enum SID_NAME_USE
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer
		}

		private const int NO_ERROR = 0;
		private const int ERROR_INSUFFICIENT_BUFFER = 122;


		[DllImport("advapi32.dll", EntryPoint = "LookupAccountSid", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool LookupAccountSid(
			string lpSystemName,
			[MarshalAs(UnmanagedType.LPArray)] 
			Byte[] Sid,
			StringBuilder lpName,
			ref UInt32 cchName,
			StringBuilder ReferencedDomainName,
			ref UInt32 cchReferencedDomainName,
			out SID_NAME_USE peUse
			);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool ConvertStringSidToSid(string StringSid, out IntPtr ptrSid);

		[DllImport("advapi32.dll")]
		private static extern int GetLengthSid(IntPtr pSid);

		#endregion
		public WindowsRole()
		{
		}

		/// <summary>
		/// Same lookup as the two-argument overload, with the domain thrown away.
		/// </summary>
		public String GetRoleName(String inputSid)
		{
			string ign;
			return GetRoleName(inputSid, out ign);
		}

		public String GetRoleName(String inputSid, out String domain)
		{
			// Both builders start empty at their default capacity, so the first lookup fails for
			// longer names. The native call then writes the required lengths into cchName and
			// cchReferencedDomainName; for example, a 20-character name makes EnsureCapacity grow
			// name before the second call.
			StringBuilder name = new StringBuilder();
			uint cchName = (uint)name.Capacity;
			StringBuilder referencedDomainName = new StringBuilder();
			uint cchReferencedDomainName = (uint)referencedDomainName.Capacity;	
	

			try
			{
				SID_NAME_USE sidUse;

				IntPtr ptrSid;
				ConvertStringSidToSid(inputSid, out ptrSid);

				Byte[] nbaSid = new Byte[ptrSid == IntPtr.Zero ? 14 : GetLengthSid(ptrSid)];

				System.Runtime.InteropServices.Marshal.Copy(ptrSid, nbaSid, 0, nbaSid.Length);
				System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrSid);

				int err = NO_ERROR;

				if (!LookupAccountSid(null, nbaSid, name, ref cchName, referencedDomainName, ref cchReferencedDomainName, out sidUse))
				{
					err = Marshal.GetLastWin32Error();
					if (err == ERROR_INSUFFICIENT_BUFFER)
					{
						name.EnsureCapacity((int)cchName);
						referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);
						err = NO_ERROR;
						if (!LookupAccountSid(null, nbaSid, name, ref cchName, referencedDomainName, ref cchReferencedDomainName, out sidUse))
							err = Marshal.GetLastWin32Error();
					}
				}

				if (err == NO_ERROR)
				{
					domain = referencedDomainName.ToString();
					return name.ToString();
				}
			}
			catch (Exception ce)
			{
				// Any exception thrown during conversion, copying or lookup is rethrown with the
				// input SID in the message.
				throw new Exception(string.Format("Error retrieving account name for {0}: {1}", inputSid, ce.Message));
			}
			// Reached when a lookup fails for a reason other than buffer size, or when the retry
			// fails.
			throw new Exception(string.Format("Could not find account name for {0}", inputSid));
		}
	}
}
