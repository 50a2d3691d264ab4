/*
 * Wraps HttpClient for multipart POST requests, GET requests and the download of an executable
 * file. Each request method creates its own handler with GZip decompression, reads the whole
 * response body as a string and then disposes the client. EnsureSuccessStatusCode turns a non-2xx
 * status into an HttpRequestException for the awaiting caller. The private helpers fill a
 * MultipartFormDataContent and return the same instance they were given; DoPostWithFile adds the
 * file parts before the form fields.
 */
using AlroNex.Adapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace AlroNex.Util
{
    class WebUtils
    {
        /// <summary>
        /// Sends every dictionary entry as a text form field. An empty dictionary sends a multipart
        /// body with no parts.
        /// </summary>
        public async Task<string> DoPost(string url, Dictionary<string, string> parameters, string charset)
        {
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip
            };
            using (var http = new HttpClient(handler))
            {
                MultipartFormDataContent content = GetFormDataStringContent(parameters);
                var response = await http.PostAsync(url, content);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }

        }
        /// <summary>
        /// Http Post with file 
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <param name="parameters">请求参数</param>
        /// <param name="filePaths">上传文件路径列表(格式:name=Path)</param>
        /// <param name="charset">编码格式</param>
        public async Task<string> DoPostWithFile(string url, Dictionary<string, string> parameters, Dictionary<string, string> filePaths, string charset)
        {
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip
            };
            using (var http = new HttpClient(handler))
            {
                MultipartFormDataContent content = new MultipartFormDataContent("----WebKitFormBoundary----");
                // Files are added first, so they come before the form fields in the body. A
                // missing file path throws before any request is sent.
                content = this.GetFileContent(filePaths, content);
                content = this.GetFormDataContent(parameters, content);

                var response = await http.PostAsync(url, content);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
        /// <summary>
        /// Http Get
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <param name="charset">编码格式</param>
        public async Task<string> DoGet(string url, string charset)
        {
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip
            };
            using (var http = new HttpClient(handler))
            {
                var response = await http.GetAsync(url);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
        /// <summary>
        /// Because the method is async void, callers cannot await it or observe its exceptions, so
        /// every failure is caught and logged here. The file name joins basefilepath, a fixed
        /// prefix, version and ".exe"; for version "2.1" the name ends in "2.1.exe".
        /// </summary>
        public async void DoLoadFile(string url,string version)
        {
            try
            {
                // EscapeUriString percent-encodes characters such as spaces before the string is
                // parsed into a Uri.
                var uri = new Uri(Uri.EscapeUriString(url));
                string tempfile=Globals.ThisAddIn.basefilepath +"yiweiaddin"+ version+".exe";
                byte[] urlContents;
                using (HttpClient client = new HttpClient())
                {
                    // The whole file is held in memory before anything is written to disk.
                    urlContents = await client.GetByteArrayAsync(uri);
                }
                // An existing file with the same name is kept, so the download still happens but
                // nothing is written; an empty response also writes nothing.
                if (urlContents.Length!=0&& !File.Exists(tempfile))
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(tempfile,System.IO.FileMode.OpenOrCreate))
                    using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs))
                    {
                        bw.Write(urlContents);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "WebUtils.cs", ex.Message, ex.StackTrace);
            }
        }
        #region file help
        //循环：创建内容
        private MultipartFormDataContent GetFileContent(Dictionary<string, string> files, MultipartFormDataContent content)
        {
            // Keys become part names and values are file paths. Each file is read fully, blocking
            // on .Result, and its part carries the file name taken from the path.
            foreach (var file in files)
            {
                byte[] aryData;
                using (var stream = File.OpenRead(file.Value))
                {
                    var st = new StreamContent(stream);
                    aryData = st.ReadAsByteArrayAsync().Result;
                }
                var content1 = new ByteArrayContent(aryData);
                // Each file part's Content-Type is set to multipart/form-data, not to a media type
                // matching the file.
                content1.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("multipart/form-data");
                content.Add(content1, file.Key, Path.GetFileName(file.Value));

            }

            return content;
        }

        /// 循环：创建内容
        private MultipartFormDataContent GetFormDataContent(Dictionary<string, string> collection, MultipartFormDataContent content)
        {
            foreach (var key in collection.Keys)
            {
                // The key is wrapped in double quotes before it is used as the part name; the
                // value is sent as string content.
                content.Add(new StringContent(collection[key]), "\"" + key + "\"");
            }

            return content;
        }

        /// 循环：创建内容
        private MultipartFormDataContent GetFormDataStringContent(Dictionary<string, string> collection)
        {
            // Uses a generated boundary, unlike the fixed boundary in DoPostWithFile.
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (var key in collection.Keys)
            {
                content.Add(new StringContent(collection[key]), "\"" + key + "\"");
            }
            return content;
        }
        #endregion
    }
}
