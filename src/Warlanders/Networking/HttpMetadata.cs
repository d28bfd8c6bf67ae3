using System;
using System.Net;

namespace Warlanders.Networking
{
    // Status line and content type of an answer
    public class HttpMetadata
    {
        public HttpStatusCode StatusCode { get; set; }
        public String ContentType { get; set; }
    }
}
