using System;
using System.Linq;

namespace Garbenia.EAC.Utilities.Configuration
{
	public class RegistrationServerParameters
	{
		public string BaseAddress;
		public string Protocol;
		public string Hostname;
		public string Username;
		public string Password;
		public int Port;

		public static RegistrationServerParameters FromString(string parameters)
		{
			var lines = parameters.Split(',');

			// Each field takes the first segment whose lowercased text starts with the name.
			// Segments are not trimmed, so "a=1, hostname=x" does not match hostname.
			var protocolParam = lines.FirstOrDefault(t => t.ToLower().StartsWith("protocol"));
			var hostnameParam = lines.FirstOrDefault(t => t.ToLower().StartsWith("hostname"));
			var usernameParam = lines.FirstOrDefault(t => t.ToLower().StartsWith("username"));
			var passwordParam = lines.FirstOrDefault(t => t.ToLower().StartsWith("password"));
			var portParam = lines.FirstOrDefault(t => t.ToLower().StartsWith("port"));

			var protocol = GetValue(protocolParam);
			protocol = string.IsNullOrEmpty(protocol) ? "http" : protocol;

			var hostname = GetValue(hostnameParam);
			var username = GetValue(usernameParam);
			var password = GetValue(passwordParam);

			var port = GetIntValue(portParam);

			return new RegistrationServerParameters
			{
				BaseAddress = $"{protocol}://{hostname}:{port}",
				Protocol = protocol,
				Hostname = hostname,
				Port = port,
				Username = username,
				Password = password
			};
		}

		private static int GetIntValue(string nameValuePair)
		{
			string stringValue = GetValue(nameValuePair);
			if (!string.IsNullOrEmpty(stringValue))
			{
				// Convert.ToInt32 throws FormatException when the port text is not a number.
				return Convert.ToInt32(stringValue);
			}
			return 24752;
		}

		private static string GetValue(string nameValuePair)
		{
			string val = "";
			if (!string.IsNullOrEmpty(nameValuePair))
			{
				// Splits on the first '=' only, so a value may contain '='.
				var tmp = nameValuePair.Split(new[] { '=' }, 2);
				if (tmp.Count() > 1) val = tmp[1];
			}
			return val;
		}
	}
}
