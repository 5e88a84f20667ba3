/*
 * Stand-in for the maker's REST library, which no registry serves here. One RestCall is one HTTP
 * GET of the provider's address, with the parameters URL-encoded as its query. The answer is
 * loaded as XML; its root element's stat attribute says whether the service succeeded. A failing
 * HTTP status reaches the caller as the framework's WebException.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace ObsaDex.Net.Rest
{
	public class RestCall : IDisposable
	{
		#region Enumerations
		public enum RestCallType
		{
			HTTP
		}

		public enum ResponseType
		{
			XML
		}
		#endregion

		#region Fields
		private IRestApiUrlProvider _urlProvider;
		private NameValueCollection _parameters = new NameValueCollection();
		private XmlDocument _responseDoc;
		#endregion

		public RestCall( RestCallType type, IRestApiUrlProvider urlProvider )
		{
			if( urlProvider == null )
				throw new ArgumentNullException( "urlProvider" );

			_urlProvider = urlProvider;
		}

		#region Properties
		public NameValueCollection Parameters
		{
			get { return _parameters; }
		}

		/// <summary>
		/// The answer of the last PerformCall; null before it.
		/// </summary>
		public XmlDocument ResponseDoc
		{
			get { return _responseDoc; }
		}
		#endregion

		/// <summary>
		/// Returns true when the service answered stat="ok" and false when it reported a failure.
		/// </summary>
		public bool PerformCall( ResponseType responseType )
		{
			string url = _urlProvider.ProvideUrl();
			StringBuilder address = new StringBuilder( url );
			char separator = url.Contains( "?" ) ? '&' : '?';
			foreach( string name in _parameters.AllKeys )
			{
				address.Append( separator ).Append( Uri.EscapeDataString( name ) ).Append( '=' )
					.Append( Uri.EscapeDataString( _parameters[ name ] ?? string.Empty ) );
				separator = '&';
			}

			WebRequest request = WebRequest.Create( address.ToString() );
			request.Method = "GET";
			using( WebResponse response = request.GetResponse() )
			using( Stream stream = response.GetResponseStream() )
			{
				_responseDoc = new XmlDocument();
				_responseDoc.Load( stream );
			}

			return _responseDoc.DocumentElement.GetAttribute( "stat" ) == "ok";
		}

		/// <summary>
		/// The response is closed as soon as it is read, so there is nothing left to release.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
