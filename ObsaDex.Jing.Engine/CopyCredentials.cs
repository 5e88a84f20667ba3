/*
 * Credentials for the clipboard copy target, which CopyTarget stores but never reads. The object
 * holds no values, and LoadSettings and SaveSettings only reject a null argument, so no XML is
 * read or written for it.
 */
using System;
using System.Xml.XPath;
using System.Xml;

namespace ObsaDex.Jing.Engine
{
	public class CopyCredentials : IShareCredentials
	{
		public CopyCredentials()
		{}

		#region IShareCredentials Members

		public string LoginToAttempt
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public string PasswordToAttempt
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		#endregion	

		public void LoadSettings(XPathNavigator navigator)
		{
			if (navigator == null)
				throw new ArgumentNullException("navigator");
		}

		public void SaveSettings(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
		}
	}
}
