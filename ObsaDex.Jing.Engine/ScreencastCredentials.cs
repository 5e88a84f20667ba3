/*
 * Holds the login state for the hosting service: the auth code, the e-mail and password to try
 * when there is no valid code, the user info returned by the server, and the folder and template
 * names used for the shared folder. LoadSettings and SaveSettings persist only the auth code and
 * e-mail in a preferences XML document; the password is never written.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using ObsaDex.Screencast.Api.User;

namespace ObsaDex.Jing.Engine
{
	public class ScreencastCredentials : IShareCredentials
	{
		#region Properties (3)

		/// <summary>
		/// When this is null or empty, ScreencastTarget must log in with LoginToAttempt and
		/// PasswordToAttempt.
		/// </summary>
		public string authCode;
		public string JingGroupName = "Jing";
		public string JingGroupTemplateName = "Jing";
		public UserInfo userInfo = new UserInfo();
		private string _emailToAttempt;
		private string _passwordToAttempt;

		/// <summary>
		/// Despite the backing field name, this holds the e-mail address used to look up the
		/// account.
		/// </summary>
		public string LoginToAttempt
		{
			get
			{
				return _emailToAttempt;
			}
			set
			{
				_emailToAttempt = value;
			}
		}

		public string PasswordToAttempt
		{
			get
			{
				return _passwordToAttempt;
			}
			set
			{
				_passwordToAttempt = value;
			}
		}

		#endregion Properties

		#region Methods (2)

		/// <summary>
		/// Load preferences from the preferences store
		/// </summary>
		/// <param name="navigator">XML navigator to the preferences store</param>
		public void LoadSettings(XPathNavigator navigator)
		{
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator");
			}

			// The code works on a clone, so the caller's navigator position is unchanged.
			XPathNavigator prefs = navigator.Clone();
			const string MACHINE_XPATH = "Screencast";
			// In the current format, a Screencast element holds AuthCode and Email child elements;
			// it is read relative to the navigator.
			XPathNavigator machineContainer = prefs.SelectSingleNode(MACHINE_XPATH);
			if (machineContainer != null)
			{
				XPathNavigator node = null;
				string xpath = "AuthCode";
				node = machineContainer.SelectSingleNode(xpath);
				authCode = node == null ? null : node.Value;
				xpath = "Email";
				node = machineContainer.SelectSingleNode(xpath);
				LoginToAttempt = node == null ? null : node.Value;
				userInfo.EmailAddress = LoginToAttempt;
			}

			const string OLD_MACHINE_XPATH = "//CommunicationMgr";
			// This is the fallback for the older format, where the same values are attributes of a
			// CommunicationMgr element anywhere in the document. It is used only when the current
			// format gave no auth code.
			if (string.IsNullOrEmpty(authCode))
			{
				try
				{
					XPathNavigator machineNode = prefs.SelectSingleNode(OLD_MACHINE_XPATH);
					if (machineNode != null)
					{
						// GetAttribute returns an empty string for a missing attribute, so in that
						// case authCode ends up empty rather than null.
						authCode = machineNode.GetAttribute("AuthCode", string.Empty);
						LoginToAttempt = machineNode.GetAttribute("Email", string.Empty);
						userInfo.EmailAddress = LoginToAttempt;
					}
				}
				catch (XPathException)
				{
				}
			}
		}

		/// <summary>
		/// Save preferences to the supplied writer
		/// </summary>
		/// <param name="writer">XmlWriter to write preferences</param>
		public void SaveSettings(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			writer.WriteStartElement("Screencast");
			writer.WriteElementString("AuthCode", this.authCode);
			// The e-mail written here comes from userInfo, which ScreencastTarget replaces with
			// the server's record during login and folder lookup.
			writer.WriteElementString("Email", userInfo.EmailAddress);
			writer.WriteEndElement();
		}

		#endregion Methods
	}
}
