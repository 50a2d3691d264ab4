// Stand-in replacement for the classroom server that the AlroNex add-in calls (stubs/Server).
// This file reads a request's parameters: the query string, url-encoded forms and the
// multipart/form-data that the add-in's WebUtils sends (text fields and file parts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace AlroNex.Server
{
    /// <summary>A refusal with a readable reason; the server answers it with code 1 and this msg.</summary>
    public class Fail : Exception
    {
        public Fail(string message) : base(message) { }
    }

    /// <summary>The parameters of one request: text fields by name (any case) and uploaded files.</summary>
    public class Form
    {
        public readonly Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, KeyValuePair<string, byte[]>> files = new Dictionary<string, KeyValuePair<string, byte[]>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The server root as the client reached it, e.g. "http://127.0.0.1:5080/".</summary>
        public string root;

        public string Str(string key)
        {
            string value;
            if (!fields.TryGetValue(key, out value)) throw new Fail("缺少参数 " + key);
            return value;
        }

        public string Opt(string key)
        {
            string value;
            return fields.TryGetValue(key, out value) ? value : "";
        }

        public int Int(string key)
        {
            int n;
            if (!int.TryParse(Str(key).Trim(), out n)) throw new Fail("参数 " + key + " 不是整数");
            return n;
        }

        public int Int(string key, int fallback)
        {
            return Opt(key).Trim() == "" ? fallback : Int(key);
        }

        public static Form Read(HttpListenerRequest request)
        {
            Form form = new Form();
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null) form.fields[key] = request.QueryString[key];
            }
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = request.ContentType ?? "";
            Match boundary = Regex.Match(type, @"boundary=(""[^""]*""|[^;\s]+)", RegexOptions.IgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
            {
                form.ReadMultipart(body, Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value.Trim('"')));
            }
            else if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) form.fields[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            return form;
        }

        /// <summary>
        /// Splits the body at each delimiter. A part's name may come as name="key" or, as some
        /// runtimes write WebUtils' pre-quoted names, name="\"key\"": quotes and backslashes are dropped.
        /// </summary>
        private void ReadMultipart(byte[] body, byte[] delimiter)
        {
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int next = IndexOf(body, delimiter, start);
                if (next < 0) break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headerEnd > 0 && headerEnd < next)
                {
                    string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                    int contentStart = headerEnd + 4, contentEnd = next - 2;
                    byte[] content = new byte[Math.Max(0, contentEnd - contentStart)];
                    Array.Copy(body, contentStart, content, 0, content.Length);
                    Match name = Regex.Match(headers, @"[;\s]name=(""(?:\\.|[^""\\])*""|[^;\r\n]*)", RegexOptions.IgnoreCase);
                    Match filename = Regex.Match(headers, @"[;\s]filename=(""[^""]*""|[^;\r\n]*)", RegexOptions.IgnoreCase);
                    if (name.Success)
                    {
                        string key = name.Groups[1].Value.Replace("\\", "").Replace("\"", "").Trim();
                        if (filename.Success)
                            files[key] = new KeyValuePair<string, byte[]>(filename.Groups[1].Value.Trim().Trim('"'), content);
                        else
                            fields[key] = Encoding.UTF8.GetString(content);
                    }
                }
                pos = next;
            }
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = from; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
