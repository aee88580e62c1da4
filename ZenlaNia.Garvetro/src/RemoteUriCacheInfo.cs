/*
 * Holds optional settings for a remote download: credentials, an overriding or relayed URI, and
 * proxy authentication flags with proxy credentials.
 */
using System;
using System.Net;

namespace ZenlaNia.Garvetro
{
    public class RemoteUriCacheInfo
    {
        public ICredentials Credentials { get; set; }

        public Boolean IsAuthenticationRequired { get; set; }

        public Boolean IsWebProxyAuthenticationRequired { get; set; }

        public Uri OverridingUri { get; set; }

        public Uri RelayedUri { get; set; }

        public ICredentials WebProxyCredentials { get; set; }
    }
}
