/*
 * UpdateChecker.GetLatestUpdateInfo throws this when a REST call fails with HTTP 407 Proxy
 * Authentication Required, keeping the WebException as inner exception. CheckForUpdates rethrows
 * it only when allowThrow is true and otherwise swallows it.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.Jing.Engine
{
    [Serializable]
    public class ProxyAuthenticationException : Exception
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp11152001.asp
        //

        public ProxyAuthenticationException()
        {}

        public ProxyAuthenticationException(string message) : base(message)
        {}

        public ProxyAuthenticationException(string message, Exception inner) : base(message, inner)
        {}

        /// <summary>
        /// This protected constructor lets the [Serializable] exception be rebuilt from serialized
        /// data.
        /// </summary>
        protected ProxyAuthenticationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {}
    }
}
