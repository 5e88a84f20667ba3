/*
 * Async download contract. UpdateChecker hooks both events before DownloadFileAsync, unhooks them
 * on completion, and cancels only while IsBusy.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;


namespace ObsaDex.Jing.Engine
{
    public interface IFileDownloader
    {
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
        event AsyncCompletedEventHandler DownloadFileCompleted;
        bool IsBusy { get; }
        void DownloadFileAsync( Uri address, string fileName, object userToken );
        void CancelAsync();
    }
}
