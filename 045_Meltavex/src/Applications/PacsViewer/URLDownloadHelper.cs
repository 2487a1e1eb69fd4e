/*
 * Downloads report content over HTTP and stores referenced files inside a local report folder.
 * GetBytesFromWebServer reads a whole response into a rewound MemoryStream and, unless it is asked
 * for the raw bytes, wraps an image response in a small HTML page that embeds it as a base64 data
 * URI. DownloadFilesByExtension scans report text for an extension or handler string and takes the
 * quoted URL around each match. It resolves that URL against the report URL's folder through
 * GetUriPath and SetImagePathAndGetRelativePath and downloads the raw bytes. It can rewrite the
 * reference to a generated name, then writes the file under reportDir through GetPathInsideFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Class for downloading the file from an URL of a report
    /// </summary>
    public static class URLDownloadHelper
    {
        /// <summary>
        /// Exceptions from creating the request or getting the response reach the caller. Once a
        /// response exists, it is closed in the finally block.
        /// </summary>
        public static MemoryStream GetBytesFromWebServer(string url, bool isEmbededResource = false)
        {
            var image_uri = new Uri(url);
            var bytes = new MemoryStream();

            WebResponse res = WebRequest.Create(image_uri).GetResponse();
            string extension = Path.GetExtension(url);
            try
            {
                using (var strm = res.GetResponseStream())
                using (var rdr = new BinaryReader(strm))
                {
                    // Copies in 64 KiB chunks until Read returns 0.
                    var buff = new byte[1024 * 64];
                    int bytesRead;
                    while ((bytesRead = rdr.Read(buff, 0, buff.Length)) > 0)
                        bytes.Write(buff, 0, bytesRead);
                }
                // Only the part of the content type before the first "/" is checked. For example,
                // "image/png" gives "image" and is wrapped in HTML, while "text/html" is returned
                // unchanged.
                if (res.ContentType.ToLower().Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries)[0] == "image" && !isEmbededResource)
                {
                    string str = Convert.ToBase64String(bytes.ToArray());
                    string start_str = string.Format("<HTML>\r\n<BODY>\r\n<img src=\"data:{0};base64,", res.ContentType.ToLower());
                    string end_str = "\" style=\"max-width:100%;\"/></BODY>\r\n</HTML>\r\n";
                    // The cast holds because GenerateStreamFromString always builds a
                    // MemoryStream.
                    bytes = (MemoryStream)GenerateStreamFromString(start_str + str + end_str);
                }
            }
            finally
            {
                res.Close();
            }
            // Rewound so the caller can read from the start.
            bytes.Position = 0;

            return bytes;
        }

        public static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            // The writer is flushed but not disposed, since disposing it would also close the
            // returned stream.
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public static void DownloadFilesByExtension(PatientStudyInfo studyData, ref string report, string reportURL, string reportDir, string @extension, string handler = null)
        {
            string image = "";
            // Scanning uses this unchanged copy, so the Replace calls on report cannot shift the
            // positions being searched.
            string s = report;
            bool shouldChangeUrls = !(string.IsNullOrWhiteSpace(handler));
            // A non-blank handler becomes the search term and also turns on URL rewriting;
            // otherwise the extension is searched for.
            string searchTerm = handler ?? @extension;
            int index = s.IndexOf(searchTerm, StringComparison.InvariantCultureIgnoreCase);
            MemoryStream bytes = null;
            while (index >= 0)
            {
                try
                {
                    //Get the report directory image Path
                    string uriPath = GetUriPath(new Uri(reportURL));
                    //Find the start point of the url and get a pattern
                    int startUrl = index - 1;
                    // Walks back to the nearest quote. For example, with src="img/a.jpg" and a
                    // match on ".jpg", the URL becomes img/a.jpg. If there is no closing quote,
                    // IndexOfAny returns -1, Substring throws, and the catch logs it.
                    for (; startUrl >= 0 && (s[startUrl] != '"' && s[startUrl] != '\''); --startUrl) ;
                    ++startUrl;
                    int endUrl = s.IndexOfAny(new[] { '"', '\'' }, startUrl);
                    //set the image relative path according to the src
                    string imgPath = SetImagePathAndGetRelativePath(ref image, uriPath, s.Substring(startUrl, endUrl - startUrl));
                    // true keeps image bytes raw instead of wrapping them in HTML.
                    bytes = GetBytesFromWebServer(image, true);

                    if (shouldChangeUrls)
                    {
                        var imageId = string.Format(@"{0}{1}{2}", "./ReportImages/", Guid.NewGuid(), extension);
                        // Replace changes every occurrence of that path in the report to a
                        // GUID-named file with the given extension.
                        report = report.Replace(imgPath, imageId);
                        imgPath = imageId;
                    }

                    // Throws IOException when the path resolves outside reportDir; the catch below
                    // logs it, and the scan continues.
                    string targetPath = GetPathInsideFolder(reportDir, imgPath);
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    using (var imageFromURL = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        bytes.WriteTo(imageFromURL);
                }
                catch (Exception ex)
                {
                    Instrumentation.Logging.Default.Error(string.Format(Strings.PatientCDCreator0020, studyData.FirstName, studyData.LastName, studyData.StudyDate, image), ex);
                }
                // The next search starts one character after the previous match, in the unchanged
                // copy.
                index = s.IndexOf(searchTerm, index + 1, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private static string GetPathInsideFolder(string baseDir, string relativePath)
        {
            // An empty baseDir means the current directory. The trailing separator keeps a sibling
            // such as "C:\r2\x" from passing the prefix check for the root "C:\r".
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new IOException(string.Format("Image path '{0}' is outside the report folder.", relativePath));
            return fullPath;
        }

        /// <summary>
        /// Gets the image file folder (include the page folder name)
        /// </summary>
        /// <param name="reportURI">The URI object</param>
        /// <returns>The image folder path</returns>
        public static string GetUriPath(Uri reportURI)
        {
            var uriPath = reportURI.GetLeftPart(UriPartial.Path);
            return uriPath.Remove(uriPath.LastIndexOf("/") + 1);
        }

        public static string SetImagePathAndGetRelativePath(ref string imagePath, string uriPath, string url)
        {
            var href = url;
            Uri outHref;
            if (Uri.TryCreate(href, UriKind.RelativeOrAbsolute, out outHref) && outHref.IsAbsoluteUri)
            {
                imagePath = outHref.OriginalString;
                href = RemoveCommonRootsMakeRelative(uriPath, outHref.OriginalString);
            }
            else
                imagePath = uriPath + href;
            return href;
        }

        public static string RemoveCommonRootsMakeRelative(string uriPath, string makeRelative)
        {
            for (char ch1 = uriPath[0], ch2 = makeRelative[0]; ch1.Equals(ch2); ch2 = makeRelative[0])
            {
                uriPath = uriPath.Remove(0, 1);
                makeRelative = makeRelative.Remove(0, 1);
                if (uriPath.Length > 0 && makeRelative.Length > 0)
                    ch1 = uriPath[0];
            }
            if (makeRelative.StartsWith("/"))
                return "." + makeRelative;
            if (!makeRelative.StartsWith("./"))
                return "./" + makeRelative;
            else
                return makeRelative;
        }
    }
}
