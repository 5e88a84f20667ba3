/*
 * Remembers the last directory used by the save-to-disk target. The value is written as a <Save>
 * element holding LastDirectoryUsed and is read back from the same element.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace ObsaDex.Jing.Engine
{
	public class SaveCredentials : IShareCredentials
	{
		private string _lastDirectoryUsed;
		
		public SaveCredentials()
		{
		}

		public string LastDirectoryUsed
		{
			get
			{
				return _lastDirectoryUsed;
			}
			set
			{
				_lastDirectoryUsed = value;
			}
		}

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

			// A missing <Save> element keeps the current value. A missing child sets the value to
			// null, and an XPathException leaves whatever was read so far.
			XPathNavigator temp = navigator.SelectSingleNode("Save");
			if (temp != null)
			{
				try
				{
					XPathNavigator node = null;
					node = temp.SelectSingleNode("LastDirectoryUsed");
					_lastDirectoryUsed = node == null ? null : node.Value;
				}
				catch (XPathException) { }
			}
		}

		public void SaveSettings(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			writer.WriteStartElement("Save");
				// A null value is written as an empty element and reloads as an empty string.
				writer.WriteElementString("LastDirectoryUsed", _lastDirectoryUsed);
			writer.WriteEndElement();
		}
	}
}
