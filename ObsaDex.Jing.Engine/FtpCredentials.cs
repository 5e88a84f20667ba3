using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace ObsaDex.Jing.Engine
{
	public class FtpCredentials : IShareCredentials
	{
		#region Member Variables

		private string _serverToConnectTo = null;

		private uint _portToConnectTo = 21;

		private string _ftpDirectory = null;

		private string _loginToAttempt = null;

		private string _passwordToAttempt = string.Empty;

		private bool _rememberPassword = true;

		private string _urlShareText;

		private Dictionary<ContentType, string> _embedShareTextDictionary;

		#endregion Member Variables

		public FtpCredentials()
		{
			_embedShareTextDictionary = new Dictionary<ContentType, string>();
			_embedShareTextDictionary.Add(ContentType.Image, null);
			_embedShareTextDictionary.Add(ContentType.Video, null);
		}

		#region ShareCredential Methods
		public void SaveSettings(XmlWriter writer)
		{
			// Write <Ftp>
			writer.WriteStartElement("Ftp");

			// Write <Login>
			writer.WriteElementString("Login", _loginToAttempt);

			// Write <key>
			if (_rememberPassword && !string.IsNullOrEmpty(_passwordToAttempt))
			{
				writer.WriteStartElement("Key");
				byte[] encryptedBytes = Cryptographer.Encrypt(_passwordToAttempt);
				writer.WriteBinHex(encryptedBytes, 0, encryptedBytes.Length);
				writer.WriteEndElement();
			}

			// Write <RememberPassword>
			writer.WriteElementString("RememberPassword", _rememberPassword.ToString());

			// Write <ServerToConnectTo>   
			writer.WriteElementString("ServerToConnectTo", _serverToConnectTo);

			// Write <PortToConnectTo>
			writer.WriteElementString("PortToConnectTo", _portToConnectTo.ToString());

			// Write <Directory>
			writer.WriteElementString("Directory", _ftpDirectory);

			// Write <UrlShareText>
			writer.WriteElementString("UrlShareText", _urlShareText);

			// Write <ImageEmbedShareText>
			writer.WriteElementString("ImageEmbedShareText", this.EmbedShareText[ContentType.Image]);

			// Write <VideoEmbedShareText>
			writer.WriteElementString("VideoEmbedShareText", this.EmbedShareText[ContentType.Video]);
			writer.WriteEndElement();
		}

		public void LoadSettings(XPathNavigator navigator)
		{
			// Grab <Ftp> root node
			XPathNavigator node = navigator.SelectSingleNode("Ftp");

			// If the node is null, don't load.
			if (node == null)
				return;

			// Grab <Login>
			XPathNavigator subNode = null;
			subNode = node.SelectSingleNode("Login");
			_loginToAttempt = subNode != null ? subNode.Value : null;

			// Grab <Key>
			subNode = node.SelectSingleNode("Key");
			if (subNode != null)
			{
				XmlReader reader = subNode.ReadSubtree();
				reader.ReadToDescendant("Key");

				// Since the password is stored as a hex value, we only need half as many characters
				// to populate the byte[]
				byte[] bytes = new byte[subNode.Value.Length / 2];
				reader.ReadElementContentAsBinHex(bytes, 0, (subNode.Value.Length / 2));
				_passwordToAttempt = Cryptographer.Decrypt(bytes);
			}

			// Grab <RememberPassword>
			subNode = node.SelectSingleNode("RememberPassword");
			string remember = subNode != null ? subNode.Value : null;
			if (!string.IsNullOrEmpty(remember))
				bool.TryParse(remember, out _rememberPassword);

			// Grab <ServerToConnectTo>
			subNode = node.SelectSingleNode("ServerToConnectTo");
			_serverToConnectTo = subNode != null ? subNode.Value : null;

			// Grab <PortToConnectTo>
			subNode = node.SelectSingleNode("PortToConnectTo");
			string port = subNode != null ? subNode.Value : null;
			
			if (!string.IsNullOrEmpty(port))
				uint.TryParse(port, out _portToConnectTo);

			// Grab <Directory>
			subNode = node.SelectSingleNode("Directory");
			_ftpDirectory = subNode != null ? subNode.Value : null;

			// Grab <UrlShareText>
			subNode = node.SelectSingleNode("UrlShareText");
			_urlShareText = subNode != null ? subNode.Value : null;

			// Grab <ImageEmbedShareText>
			subNode = node.SelectSingleNode("ImageEmbedShareText");
			_embedShareTextDictionary[ContentType.Image] = subNode != null ? subNode.Value : null;

			// Grab <VideoEmbedShareText>
			subNode = node.SelectSingleNode("VideoEmbedShareText");
			_embedShareTextDictionary[ContentType.Video] = subNode != null ? subNode.Value : null;
		}
		#endregion ShareCredential Methods

		#region Properties

		/// <summary>
		/// Gets or sets the FTP server to connect to.
		/// </summary>
		public string ServerToConnectTo
		{
			get
			{
				return _serverToConnectTo;
			}
			set
			{
				_serverToConnectTo = value;
			}
		}


		/// <summary>
		/// Gets or sets the connection port to FTP server
		/// </summary>
		public uint PortToConnectTo
		{
			get
			{
				return _portToConnectTo;
			}
			set
			{
				_portToConnectTo = value;
			}
		}

		/// <summary>
		/// Gets or sets the initial directory for Uploading to.
		/// </summary>
		public string FtpDirectory
		{
			get
			{
				return _ftpDirectory;
			}
			set
			{
				_ftpDirectory = value;
			}
		}

		/// <summary>
		/// Gets or sets whether password is remembered
		/// </summary>
		public bool RememberPassword
		{
			get
			{
				return _rememberPassword;
			}
			set
			{
				_rememberPassword = value;
			}
		}

		public string UrlShareText
		{
			get
			{
				return _urlShareText;
			}
			set
			{
				_urlShareText = value;
			}
		}

		/// <summary>
		/// Gets or sets the UploadTarget Embed Text for embeding swf on page.
		/// </summary>
		public Dictionary<ContentType, string> EmbedShareText
		{
			get
			{
				return _embedShareTextDictionary;
			}
			set
			{
				if ((value != null) &&
					(value.ContainsKey(ContentType.Image)) &&
					(value.ContainsKey(ContentType.Video)))
				{
					_embedShareTextDictionary = value;
				}
			}
		}

		/// <summary>
		/// Gets/Sets the login for FTP
		/// </summary>
		public string LoginToAttempt
		{
			get
			{
				return _loginToAttempt;
			}
			set
			{
				_loginToAttempt = value;
			}
		}

		/// <summary>
		/// Gets/Sets the password for FTP
		/// </summary>
		public string PasswordToAttempt
		{
			get
			{
				return _passwordToAttempt;
			}
			set
			{
				if (value != null)
				{
					_passwordToAttempt = value;
				}
			}
		}
		#endregion Properties
	}
}
