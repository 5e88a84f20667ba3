/*
 * Login and password to attempt, written with XmlWriter and read back through an XPathNavigator.
 */
using System.Xml;
using System.Xml.XPath;

namespace ObsaDex.Jing.Engine
{
	public interface IShareCredentials
	{
		string LoginToAttempt { get; set; }
		string PasswordToAttempt { get; set; }
		void SaveSettings( XmlWriter writer );
		void LoadSettings( XPathNavigator navigator );
	}
}
