// Stand-in for the debug console plugin's e-mail type (namespace Opencoding.Shared.Utils): the message, its recipient
// and its attachments.
using System.Collections.Generic;

namespace Opencoding.Shared.Utils
{
    public class Email
    {
        public string ToAddress;
        public string Message;
        public readonly List<Attachment> Attachments = new List<Attachment>();

        public class Attachment
        {
            public readonly string Path;
            public readonly string MimeType;

            public Attachment(string path, string mimeType)
            {
                Path = path;
                MimeType = mimeType;
            }
        }
    }
}
