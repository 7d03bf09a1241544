using System;
using System.Collections.Specialized;

namespace InstallSupport
{
    /// <summary>
    /// The configuration of the actively running instance.
    /// </summary>
    public class ActiveAppConfiguration : NameValueCollection
    {

        /// <summary>
        /// Proxy setting, this is converted to a uri if this value is non-empty.
        /// </summary>
        public string Proxy { get { return this["Proxy"] ?? string.Empty; } set { this["Proxy"] = value; } }

        /// <summary>
        /// Uri suffix, expected to be the registration id.  Must not be empty
        /// or contain spaces or other whitespace.
        /// </summary>
        public string Registration { get { return this["Registration"] ?? string.Empty; } set { this["Registration"] = value; } }

        /// <summary>
        /// Uri suffix, expected to be the channel identifier.
        /// </summary>
        public string Channel { get { return this["Channel"] ?? string.Empty; } set { this["Channel"] = value; } }
    }
}
