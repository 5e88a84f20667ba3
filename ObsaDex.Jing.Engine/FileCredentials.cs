/*
 * Holds the settings of a file share target: an output directory, a URL template and one embed
 * template per content type. SaveSettings writes them as children of a <File> element, and
 * LoadSettings reads the same children back, so the element names in the two methods must stay in
 * step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace ObsaDex.Jing.Engine
{
	public class FileCredentials : IShareCredentials
	{
		private string _outputDirectory;

		private string _urlShareText;

		private Dictionary<ContentType, string> _embedShareTextDictionary =
			new Dictionary<ContentType, string>();

		public FileCredentials()
		{
			// Both keys start as null so that the indexer reads in SaveSettings find an entry even
			// before any settings have been loaded.
			EmbedShareText.Add(ContentType.Image, null);
			EmbedShareText.Add(ContentType.Video, null);
		}

		public string OutputDirectory
		{
			get
			{
				return _outputDirectory;
			}
			set
			{
				_outputDirectory = value;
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
		}

		#region IShareCredentials Members

		/// <summary>
		/// This is not used, but needed for Interface
		/// </summary>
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

			// A missing <File> element leaves every current value as it is. When the element is
			// present, each field is reset, and a field whose child is absent becomes null.
			XPathNavigator temp = navigator.SelectSingleNode("File");
			if (temp != null)
			{
				// An XPathException stops loading partway, and the values already read are kept.
				try
				{
					XPathNavigator node = null;
					node = temp.SelectSingleNode("OutputDirectory");
					_outputDirectory = node == null ? null : node.Value;

					node = temp.SelectSingleNode("UrlShareText");
					_urlShareText = node == null ? null : node.Value;

					node = temp.SelectSingleNode("ImageEmbedShareText");
					EmbedShareText[ContentType.Image] = node == null ? null : node.Value;

					node = temp.SelectSingleNode("VideoEmbedShareText");
					EmbedShareText[ContentType.Video] = node == null ? null : node.Value;
				}
				catch (XPathException)
				{ }
			}
		}

		public void SaveSettings(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			writer.WriteStartElement("File");

			// write the local output directory
			writer.WriteElementString("OutputDirectory", _outputDirectory);

			// WriteElementString writes an empty element for a null value, so a null template
			// comes back from LoadSettings as an empty string.
			writer.WriteElementString("UrlShareText", _urlShareText);
			writer.WriteElementString("ImageEmbedShareText", EmbedShareText[ContentType.Image]);
			writer.WriteElementString("VideoEmbedShareText", EmbedShareText[ContentType.Video]);

			writer.WriteEndElement();
		}
	}
}
