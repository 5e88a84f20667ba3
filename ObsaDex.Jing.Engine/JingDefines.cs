using System.IO;
using System;

namespace ObsaDex.Jing.Engine
{
	public static class JingDefines
	{
		public static string ProductName { get { return "Jing"; } }

		public static string SettingsDirectory
		{
			get
			{
				string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

				// Data for this application will be stored in: Local Settings\Application Data\ObsaDex\Jing
				string settingsDirectory = string.Format("{0}\\{1}", appDataPath, "ObsaDex\\Jing");

				// Create directory if it doesn't exist
				if (!Directory.Exists(settingsDirectory))
					Directory.CreateDirectory(settingsDirectory);

				return settingsDirectory;
			}
		}

		private static string _dataStoreDirectory = string.Empty;
		public static string DataStoreDirectory
		{
			get
			{
				if (string.IsNullOrEmpty(_dataStoreDirectory))
				{
					_dataStoreDirectory =
						string.Format("{0}\\{1}", SettingsDirectory, "DataStore");
				}

				// Create directory if it doesn't exist
				if (!Directory.Exists(_dataStoreDirectory))
					Directory.CreateDirectory(_dataStoreDirectory);

				return _dataStoreDirectory;
			}
		}
	}
}
