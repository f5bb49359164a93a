// Stand-in for the provider's image server, where profile and contact photos are kept: a small HTTP
// endpoint on 127.0.0.1, its port from the "ImageServerPort" property (8088 when unset). A photo posted
// as multipart form data to an upload address (Core.ImageUploadUrl) becomes the account's photo, kept as
// images/<number>/<image id>.jpg under the data folder; a GET of the same address serves it. A removal
// (Core.ImageDelete) deletes it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandIn
{
    public static class Images
    {
        public class Photo { public string Id, Number, Address; public DateTime Date; }

        const int DefaultPort = 8088;
        static readonly object sync = new object();
        static HttpListener listener;
        static int port;

        static string Folder { get { return Path.Combine(PropertyStore.DataFolder, "images"); } }

        /// <summary>
        /// The address of an image of an account, with the endpoint listening on the port the setting
        /// names; a port it cannot take leaves the server unreachable, as a server that is down.
        /// </summary>
        public static string Address(string number, string imageId)
        {
            int wanted = PropertyStore.GetInt("ImageServerPort", DefaultPort, out _);
            string address = "http://127.0.0.1:" + wanted + "/images/" + Host.Normal(number) + "/" + imageId;
            lock (sync)
            {
                if (listener == null || port != wanted)
                {
                    listener?.Close();
                    listener = null;
                    port = wanted;
                    var l = new HttpListener();
                    l.Prefixes.Add("http://127.0.0.1:" + wanted + "/images/");
                    try { l.Start(); }
                    catch (HttpListenerException) { l.Close(); return address; }
                    listener = l;
                    new Thread(() => Serve(l)) { IsBackground = true, Name = "StandIn.Images" }.Start();
                }
            }
            return address;
        }

        /// <summary>The photo kept for a phone number, or the one with an image id; null if there is none.</summary>
        public static Photo Find(string key)
        {
            if (string.IsNullOrEmpty(key) || !Directory.Exists(Folder)) return null;
            string file = Guid.TryParse(key, out _) ? Directory.GetFiles(Folder, key + ".jpg", SearchOption.AllDirectories).FirstOrDefault()
                : key.All(char.IsDigit) && Directory.Exists(Path.Combine(Folder, Host.Normal(key))) ? Directory.GetFiles(Path.Combine(Folder, Host.Normal(key))).FirstOrDefault() : null;
            if (file == null) return null;
            string number = Path.GetFileName(Path.GetDirectoryName(file)), id = Path.GetFileNameWithoutExtension(file);
            return new Photo { Id = id, Number = number, Date = File.GetLastWriteTimeUtc(file), Address = Address(number, id) };
        }

        /// <summary>An account's photo is removed; its number and image id then find none.</summary>
        public static void Delete(string number)
        {
            string folder = Path.Combine(Folder, Host.Normal(number));
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        static void Serve(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext c;
                try { c = l.GetContext(); }
                catch (Exception) { return; }
                try { Answer(c.Request, c.Response); }
                catch (Exception) { c.Response.StatusCode = 500; }
                c.Response.Close();
            }
        }

        /// <summary>/images/number/image id: a POST keeps the posted file as the account's only photo, a GET serves it.</summary>
        static void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            if (path.Length != 3 || path[1].Length == 0 || !path[1].All(char.IsDigit) || !Guid.TryParse(path[2], out _))
            {
                response.StatusCode = 404;
                return;
            }
            string folder = Path.Combine(Folder, path[1]), file = Path.Combine(folder, path[2] + ".jpg");
            byte[] body;
            if (request.HttpMethod == "POST")
            {
                byte[] image = FormFile(request);
                if (image == null)
                {
                    response.StatusCode = 400;
                    return;
                }
                Directory.CreateDirectory(folder);
                foreach (string old in Directory.GetFiles(folder)) File.Delete(old);
                File.WriteAllBytes(file, image);
                body = Encoding.ASCII.GetBytes("ok");
            }
            else if (File.Exists(file))
            {
                response.ContentType = "image/jpeg";
                body = File.ReadAllBytes(file);
            }
            else
            {
                response.StatusCode = 404;
                return;
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>The file of a multipart form: from the blank line after the part's headers to the closing boundary.</summary>
        static byte[] FormFile(HttpListenerRequest request)
        {
            Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success) return null;
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string text = Encoding.Latin1.GetString(body);   // one character per byte
            string delimiter = "--" + boundary.Groups[1].Value;
            int part = text.IndexOf(delimiter, StringComparison.Ordinal);
            Match headersEnd = part < 0 ? Match.Empty : new Regex("\r?\n\r?\n").Match(text, part);
            int end = text.LastIndexOf("\r\n" + delimiter + "--", StringComparison.Ordinal);
            if (!headersEnd.Success || end < headersEnd.Index + headersEnd.Length) return null;
            int start = headersEnd.Index + headersEnd.Length;
            return body.Skip(start).Take(end - start).ToArray();
        }
    }
}
