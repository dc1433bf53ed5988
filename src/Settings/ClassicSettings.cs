/*
 * Static accessors for three string values stored under HKEY_CURRENT_USER\Software\Quaratia RP.
 * Each property access builds a new StringSettings, which opens the key and creates it if missing.
 * The static constructor runs before the first use and may rewrite "classicL". Missing values fall
 * back to false, "" and "local_domain_name".
 */
namespace Quaratia.Legacy.Version3_1.Settings
{
	using System;
	using Microsoft.Win32;

	internal class ClassicSettings
	{
		private class StringSettings
		{
			private RegistryKey _QuaratiaRpKey;
			public StringSettings()
			{
				RegistryKey softwareKey = Registry.CurrentUser.CreateSubKey("Software");
				_QuaratiaRpKey = softwareKey.CreateSubKey("Quaratia RP");
			}
			public string this[string key]
			{
				get
				{
					// A missing value returns null; a stored value that is not a string fails the
					// cast.
					return (string)_QuaratiaRpKey.GetValue(key);
				}
				set
				{
					_QuaratiaRpKey.SetValue(key, value);
				}
			}
			public void Remove(string key)
			{
				if (_QuaratiaRpKey.GetValue(key) != null)
				{
					// The false argument stops DeleteValue from throwing if the value has gone in
					// the meantime.
					_QuaratiaRpKey.DeleteValue(key, false);
				}
			}
		}

		static ClassicSettings()
		{
			// Strip a stale "/ggshared" segment left in the stored location by older versions.
			string loc = InterfaceStringSettings["classicL"];
			if ((loc != null) && (loc.IndexOf("/ggshared") > 0))
			{
				InterfaceStringSettings["classicL"] = loc.Replace("/ggshared", "");
			}
		}
		private ClassicSettings() { }

		private static StringSettings InterfaceStringSettings 
		{ 
			get { return new StringSettings(); } 
		}

		public static bool CompanySpecific
		{
			get
			{
				// bool.ToString writes "True" or "False"; a missing value or "False" reads as
				// false, and any other text reads as true.
				if(InterfaceStringSettings["classicCS"] == null || InterfaceStringSettings["classicCS"].Equals("False"))
					return false;
				else
					return true;
			}
			set
			{
				InterfaceStringSettings["classicCS"] = value.ToString();
			}
		}

		public static string UserId
		{
			get
			{
				if(InterfaceStringSettings["classicUID"] == null)
					return "";
				
				else
					return InterfaceStringSettings["classicUID"];
			}
			set
			{
				InterfaceStringSettings["classicUID"] = value;
			}
		}

		public static string Location
		{
			get
			{
				if(InterfaceStringSettings["classicL"] == null)
					return "local_domain_name";
				else
					return InterfaceStringSettings["classicL"];
			}
			set
			{
				InterfaceStringSettings["classicL"] = value;
			}
		}
	}
}
