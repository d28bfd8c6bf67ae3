// Stand-in for the engine's UnityEngine.WWWForm: form fields for a POST, encoded as
// application/x-www-form-urlencoded, or as multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private sealed class Field
        {
            public string name;
            public byte[] value;
            public string fileName;
            public string mimeType;
        }

        private readonly List<Field> m_Fields = new List<Field>();
        private readonly string m_Boundary = "----form" + Guid.NewGuid().ToString("N");
        private bool m_ContainsFiles;

        /// <summary>
        /// Unity's WWWForm also has AddField overloads that take an Encoding for the value. This
        /// stub always encodes text fields as UTF-8.
        /// </summary>
        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new Field { name = fieldName, value = Encoding.UTF8.GetBytes(value ?? ""), mimeType = "text/plain; charset=utf-8" });
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_ContainsFiles = true;
            m_Fields.Add(new Field
            {
                name = fieldName,
                value = contents ?? new byte[0],
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream"
            });
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_ContainsFiles
                    ? "multipart/form-data; boundary=\"" + m_Boundary + "\""
                    : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_ContainsFiles)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (Field f in m_Fields)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(WebUtility.UrlEncode(f.name)).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(f.value)));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }

                MemoryStream ms = new MemoryStream();
                void write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (Field f in m_Fields)
                {
                    write("--" + m_Boundary + "\r\n");
                    write("Content-Disposition: form-data; name=\"" + f.name + "\"" +
                          (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n");
                    write("Content-Type: " + f.mimeType + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    write("\r\n");
                }
                write("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
