/*
 * Replaces characters that the file system forbids in file names, using a regex character class
 * built once from Path.GetInvalidFileNameChars.
 */
namespace ObsaDex.Jing.Engine
{
	public static class FilenameValidation
	{
		#region Helper Functions
		private static string InvalidFilenameCharsRegex;

		#region Initialization and Destruction
		/// <summary>
		/// Escaping keeps characters such as backslash, * and ? literal inside the brackets of the
		/// character class.
		/// </summary>
		static FilenameValidation()
		{
			// Build a string for the regular expression for removing unwanted filename characters
			// Get all the unwanted characters for a string as another string
			System.Text.StringBuilder builder = new System.Text.StringBuilder(System.IO.Path.GetInvalidFileNameChars().Length);
			foreach (char invalidCh in System.IO.Path.GetInvalidFileNameChars())
			{
				builder.Append(invalidCh);
			}

			// Generate the regular expression that can be used to remove the invalid filename characters
			InvalidFilenameCharsRegex = string.Format("[{0}]",
				System.Text.RegularExpressions.Regex.Escape(builder.ToString()));
		}
		#endregion
		#endregion

		#region Static Methods
		/// <summary>
		/// Each invalid character is replaced separately; for example, a/b:c with _ gives a_b_c.
		/// </summary>
		public static string GetFileSafeString(string inputString, string replacementString)
		{
			return System.Text.RegularExpressions.Regex.Replace(
				inputString, InvalidFilenameCharsRegex, replacementString);
		}
		#endregion
	}
}
