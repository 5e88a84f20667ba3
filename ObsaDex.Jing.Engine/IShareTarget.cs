/*
 * Share destination contract. Each target checks its version and credentials, uploads an
 * IContentDocument and returns a string, resolves URLs and embeds, and reports ProgressChanged.
 */
using System;
using ObsaDex.Screencast.Api.User;

namespace ObsaDex.Jing.Engine
{
	public interface IShareTarget
	{
		event EventHandler<TransferProgressEventArgs> ProgressChanged;
		IShareCredentials Credentials { get; set; }
		void ValidateVersion();
		void ValidateCredentials();
		string UploadMedia(IContentDocument document);
		void DeleteMedia(string mediaId);
		bool IsMediaOnServer(string mediaId);
		string GetUrl(IContentDocument document);
		string GetEmbed(IContentDocument document);
	}
}
