using System;

namespace Warlanders.Networking
{
    // The answer of one GameClient request: the body text, the status and content type, and what went wrong.
    public class Response
    {
        // Body text of the answer ("" when no answer arrived)
        public String Result { get; set; }

        public HttpMetadata Metadata { get; set; }

        // True when the answer arrived with a 2xx status
        public bool Succeeded { get; set; }

        // Why the request failed: the transport error, or the HTTP status when it is not 2xx. Null on success.
        public Exception Exception { get; set; }
    }
}
