/*
 * Defines the exception types that share targets throw, so callers can react by category. An
 * AuthenticationException means authorize again, and on Flickr the credentials then already hold a
 * new authorization URL. A NetworkException means retry later. The others mark missing media, a
 * version mismatch, a cancelled share, an expired account, or an exceeded disk limit. Each type
 * derives directly from Exception, not from ShareTargetException, so catching ShareTargetException
 * does not catch them. Each provides the usual constructors, including the serialization one that
 * [Serializable] types need.
 */
using System;

namespace ObsaDex.Jing.Engine
{
	/// <summary>
	/// A special exception for anything related to share targets
	/// </summary>
	[Serializable]
	public class ShareTargetException : Exception
	{
		///<summary/>
		public ShareTargetException()
		{
		}
		///<summary/>
		public ShareTargetException( string message ) : base( message )
		{
		}
		///<summary/>
		public ShareTargetException( string message, Exception inner ) : base( message, inner )
		{
		}
		///<summary/>
		protected ShareTargetException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// Represents a condition where the user failed to properly login/authenticate with a website
	/// </summary>
	[Serializable]
	public class AuthenticationException : Exception
	{
		///<summary/>
		public AuthenticationException()
		{
		}
		///<summary/>
		public AuthenticationException( string message ) : base( message ) { }
		///<summary/>
		public AuthenticationException( string message, Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected AuthenticationException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// Thrown by delete, link and embed when the media id is not at the target. On Flickr this
	/// covers server code 1 as well. IsMediaOnServer reports absence by returning false instead of
	/// throwing, so only callers that act on a specific id need to catch this.
	/// </summary>
	[Serializable]
	public class MediaNotFoundException : Exception
	{
		///<summary/>
		public MediaNotFoundException()
		{
		}
		///<summary/>
		public MediaNotFoundException( string message ) : base( message ) { }
		///<summary/>
		public MediaNotFoundException( string message, System.Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected MediaNotFoundException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// NetworkException is something we should retry
	/// Things like, no connection to the internet, are usually temporary.
	/// And we want to allow for the user to retry if this happens.
	/// </summary>
	[Serializable]
	public class NetworkException : Exception
	{
		///<summary/>
		public NetworkException()
		{
		}
		///<summary/>
		public NetworkException( string message ) : base( message ) { }
		///<summary/>
		public NetworkException( string message, System.Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected NetworkException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// InvalidVersionException is used for a version mismatch during share to
	/// the remote server. This makes us stand out in auth, so we can give better feedback
	/// information to the user.
	/// </summary>
	[Serializable]
	public class InvalidVersionException : Exception
	{
		///<summary/>
		public InvalidVersionException()
		{
		}
		///<summary/>
		public InvalidVersionException( string message ) : base( message ) { }
		///<summary/>
		public InvalidVersionException( string message, System.Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected InvalidVersionException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// ShareCanceledException is used for direct upload when the user exists the "authenticating server" page
	/// to tell the upload manager to stop.
	/// </summary>
	[Serializable]
	public class ShareCanceledException : Exception
	{
		///<summary/>
		public ShareCanceledException()
		{
		}
		///<summary/>
		public ShareCanceledException( string message ) : base( message ) { }
		///<summary/>
		public ShareCanceledException( string message, System.Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected ShareCanceledException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// UserAccountExpiredException is used for direct upload when the user has an expired trial or account
	/// </summary>
	[Serializable]
	public class UserAccountExpiredException : Exception
	{
		///<summary/>
		public UserAccountExpiredException()
		{
		}
		///<summary/>
		public UserAccountExpiredException( string message ) : base( message ) { }
		///<summary/>
		public UserAccountExpiredException( string message, System.Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected UserAccountExpiredException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}

	/// <summary>
	/// UserOverDiskLimitException is used when user is over their current disk limit on CS.com
	/// </summary>
	[Serializable]
	public class UserOverDiskLimitException : Exception
	{
		///<summary/>
		public UserOverDiskLimitException()
		{
		}
		///<summary/>
		public UserOverDiskLimitException( string message ) : base( message ) { }
		///<summary/>
		public UserOverDiskLimitException( string message, System.Exception inner ) : base( message, inner ) { }
		///<summary/>
		protected UserOverDiskLimitException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
	}
}
