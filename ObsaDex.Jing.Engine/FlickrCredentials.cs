/*
 * Holds Flickr account state: the auth token, connected user name, target photoset, and privacy
 * flags for new uploads. It also holds the frob and authorization URL of an authorization in
 * progress. SaveSettings and LoadSettings round-trip the lasting fields through a Flickr XML
 * element. Setting AuthToken to a new value raises an internal event, which FlickrTarget uses to
 * push the token into its API client. The login and password members throw, because this account
 * uses tokens only.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace ObsaDex.Jing.Engine
{
	public class FlickrCredentials : IShareCredentials
	{
		#region IShareCredentials Members

		/// <summary>
		/// Both accessors of this and PasswordToAttempt throw on any access, so generic code must
		/// not touch them on Flickr credentials.
		/// </summary>
		public string LoginToAttempt
		{
			get
			{
				throw new Exception( "The method or operation is not implemented." );
			}
			set
			{
				throw new Exception( "The method or operation is not implemented." );
			}
		}

		public string PasswordToAttempt
		{
			get
			{
				throw new Exception( "The method or operation is not implemented." );
			}
			set
			{
				throw new Exception( "The method or operation is not implemented." );
			}
		}

		#endregion

		#region save-load methods
		/// <summary>
		/// Writes one Flickr element with seven children. Frob and AuthUrl are left out, so an
		/// authorization that is still in progress does not survive a save and reload. The flags
		/// are written by ToString as "True" or "False", which bool.Parse reads back.
		/// </summary>
		public void SaveSettings( XmlWriter writer )
		{
			if( writer == null )
				throw new ArgumentNullException( "writer" );

			writer.WriteStartElement( "Flickr" );

			writer.WriteElementString( "AuthToken", AuthToken );
			writer.WriteElementString( "ConnectedUser", ConnectedUser );
			writer.WriteElementString( "PhotosetId", PhotosetId );
			writer.WriteElementString( "PhotosetTitle", PhotosetTitle );
			writer.WriteElementString( "IsPublic", IsPublic.ToString() );
			writer.WriteElementString( "IsFamily", IsFamily.ToString() );
			writer.WriteElementString( "IsFriend", IsFriend.ToString() );

			writer.WriteEndElement();
		}

		/// <summary>
		/// Works on a clone so the caller's navigator keeps its position. It looks for a Flickr
		/// child of the current node, and if there is none, nothing changes. A missing string
		/// element sets its property to null. A missing or empty flag element keeps the current
		/// value. A flag text that is not a boolean makes bool.Parse throw FormatException, which
		/// the XPathException catch does not handle.
		/// </summary>
		public void LoadSettings( XPathNavigator navigator )
		{
			if( navigator == null )
				throw new ArgumentNullException( "navigator" );

			XPathNavigator clone = navigator.Clone();
			XPathNavigator flickrNode = clone.SelectSingleNode( "Flickr" );

			if( flickrNode != null )
			{
				try
				{
					XPathNavigator node = null;
					node = flickrNode.SelectSingleNode( "AuthToken" );
					// Assigning through the property raises AuthTokenChangedEvent when the value
					// differs. Loading into credentials already attached to a target therefore
					// updates that target's API client.
					AuthToken = node == null ? null : node.Value;
					node = flickrNode.SelectSingleNode( "ConnectedUser" );
					ConnectedUser = node == null ? null : node.Value;
					node = flickrNode.SelectSingleNode( "PhotosetId" );
					PhotosetId = node == null ? null : node.Value;
					node = flickrNode.SelectSingleNode( "PhotosetTitle" );
					PhotosetTitle = node == null ? null : node.Value;

					node = flickrNode.SelectSingleNode( "IsPublic" );
					if( node != null && !string.IsNullOrEmpty( node.Value ) )
					{
						IsPublic = bool.Parse( node.Value );
					}

					node = flickrNode.SelectSingleNode( "IsFamily" );
					if( node != null && !string.IsNullOrEmpty( node.Value ) )
					{
						IsFamily = bool.Parse( node.Value );
					}

					node = flickrNode.SelectSingleNode( "IsFriend" );
					if( node != null && !string.IsNullOrEmpty( node.Value ) )
					{
						IsFriend = bool.Parse( node.Value );
					}
				}
				catch( XPathException )
				{
				}
			}
		}
		#endregion

		#region Auth Tokens
		#region Delegates and Events
		internal delegate void AuthTokenChangedDelegate( string newAuthToken );

		/// <summary>
		/// Raised only when the token actually changes; FlickrTarget subscribes to it to keep its
		/// API client's token in step.
		/// </summary>
		internal event AuthTokenChangedDelegate AuthTokenChangedEvent;
		#endregion

		public string AuthToken
		{
			get
			{
				return _authToken;
			}
			set
			{
				//need to make sure we don't call to the api an extra time for no reason...
				//i.e. when value hasn't changed
				if( _authToken != value )
				{
					_authToken = value;
					if( AuthTokenChangedEvent != null )
					{
						AuthTokenChangedEvent( _authToken );
					}
				}
			}
		}

		private string _authToken;
		#endregion

		#region rest of class
		public string ConnectedUser
		{
			get
			{
				return _connectedUser;
			}
			set
			{
				_connectedUser = value;
			}
		}

		private string _connectedUser;

		/// <summary>
		/// Set by FlickrTarget when an authorization starts, and cleared once it has been exchanged
		/// for a token.
		/// </summary>
		public string Frob
		{
			get
			{
				return _frob;
			}
			set
			{
				_frob = value;
			}
		}
		private string _frob;

		public string AuthUrl
		{
			get
			{
				return _authUrl;
			}
			set
			{
				_authUrl = value;
			}
		}
		private string _authUrl;

		public string PhotosetTitle
		{
			get
			{
				return _photosetTitle;
			}
			set
			{
				_photosetTitle = value;
			}
		}
		private string _photosetTitle;

		/// <summary>
		/// While this is empty, FlickrTarget creates a new photoset on the next upload and stores
		/// its id here.
		/// </summary>
		public string PhotosetId
		{
			get
			{
				return _photosetId;
			}
			set
			{
				_photosetId = value;
			}
		}
		private string _photosetId;

		public bool IsPublic
		{
			get
			{
				return _isPublic;
			}
			set
			{
				_isPublic = value;
			}
		}
		/// <summary>
		/// New uploads default to public and to neither family nor friends, until loaded settings
		/// override them.
		/// </summary>
		private bool _isPublic = true;

		public bool IsFamily
		{
			get
			{
				return _isFamily;
			}
			set
			{
				_isFamily = value;
			}
		}
		private bool _isFamily = false;

		public bool IsFriend
		{
			get
			{
				return _isFriend;
			}
			set
			{
				_isFriend = value;
			}
		}
		private bool _isFriend = false;

		#endregion
	}
}
