/*
 * Puts a WebClient behind IFileDownloader so file downloads can be substituted. The constructor
 * subscribes once to the client's progress and completion events and re-raises them unchanged,
 * passing the WebClient itself as sender. Starting, cancelling and the busy state are forwarded
 * directly to the same client instance.
 */
using System.ComponentModel;
using System.Net;

namespace ObsaDex.Jing.Engine
{
	public class WrappedWebClient : IFileDownloader
	{
		#region Fields (1)

		/// <summary>
		/// Each wrapper owns one client. A WebClient runs one asynchronous operation at a time, so
		/// IsBusy tells callers whether another download may start.
		/// </summary>
		private WebClient _client = new WebClient();

		#endregion Fields

		public WrappedWebClient()
		{
			_client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_client_DownloadProgressChanged);
			_client.DownloadFileCompleted += new AsyncCompletedEventHandler(_client_DownloadFileCompleted);
		}

		private void _client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// With no subscriber, the completion notice is dropped.
			if (DownloadFileCompleted != null)
			{
				DownloadFileCompleted(sender, e);
			}
		}

		private void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			if (DownloadProgressChanged != null)
			{
				DownloadProgressChanged(sender, e);
			}
		}

		#region Events (2)

		public event DownloadProgressChangedEventHandler DownloadProgressChanged;

		public event AsyncCompletedEventHandler DownloadFileCompleted;

		#endregion Events

		#region Methods (2)

		public void DownloadFileAsync(System.Uri address, string fileName, object userToken)
		{
			_client.DownloadFileAsync(address, fileName, userToken);
		}

		public void CancelAsync()
		{
			_client.CancelAsync();
		}

		#endregion Methods

		#region Properties (1)

		public bool IsBusy
		{
			get
			{
				return _client.IsBusy;
			}
		}

		#endregion Properties
	}
}
