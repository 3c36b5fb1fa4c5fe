/*
 * Holds a version string, a download URL and a message as settable properties, and ToString joins
 * them into one brace-wrapped line.
 */
using System;
using System.Linq;
using System.Text;

namespace Lorrelix.View.MainT.VersionCheck
{
    class VersionInfo
    {
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            // A null property appends nothing after its label, so Version "1.2" with the others
            // null gives "{Version:1.2, DownloadUrl:, Message:}".
            builder.Append("Version:").Append(this.Version);
            builder.Append(", ").Append("DownloadUrl:").Append(this.DownloadUrl);
            builder.Append(", ").Append("Message:").Append(this.Message);
            builder.Append("}");
            return builder.ToString();
        }
    }
}
