using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;

namespace Net.Core.Communication.FTP
{
    /// <summary>
    /// Wraps FtpWebRequest calls against one host. Errors are not thrown to the caller; they go to
    /// ExceptionThrown, and the method returns false, 0 or an empty or partial list. Each call
    /// builds a fresh request with its own connection.
    /// </summary>
    public class FtpClientHandler
    {
        private readonly Int32 CONTENT_BUFFER_LENGTH = 2048;
        private string serverIP;
        private string userID;
        private string password;
        private string url;
        /// <summary>
        /// Receive buffer for Download. It is an instance field, so one instance can run only one
        /// download at a time.
        /// </summary>
        private byte[] rxBuffer = null;

        /// <summary>
        /// This constructor leaves url null, so SetHost must be called before any request.
        /// Otherwise each method builds a URI from the path alone, and the Uri constructor throws.
        /// </summary>
        public FtpClientHandler()
        {
            rxBuffer = new byte[CONTENT_BUFFER_LENGTH];
        }
        public FtpClientHandler(string serverIP, string userID, string password)
        {
            this.serverIP = serverIP;
            this.userID = userID;
            this.password = password;
            url = "ftp://" + serverIP + "/";
            rxBuffer = new byte[CONTENT_BUFFER_LENGTH];
        }

        /// <summary>
        /// Changes only the host and credentials and keeps rxBuffer. This is how an instance made
        /// with the parameterless constructor gets configured.
        /// </summary>
        public void SetHost(string serverIP, string userID, string password)
        {
            this.serverIP = serverIP;
            this.userID = userID;
            this.password = password;
            url = "ftp://" + serverIP + "/";
        }

        /// <summary>
        /// Inititalize the ftp web request
        /// </summary>
        /// <param name="uri">Web Uri</param>
        /// <param name="requestMethod">request method, can be one of WebRequestMethods.Ftp</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <param name="ftpRequest">Return FTP web request object</param>
        /// <returns>TRUE if the ftp web request can be initiated without exception, otherwise return FALSE</returns>
        private Boolean InitializeFtpRequest(Uri uri, String requestMethod, Boolean enableSsl, out FtpWebRequest ftpRequest)
        {
            try
            {
                if (enableSsl)
                {
                    // ServerCertificateValidationCallback is process-wide. After the first SSL
                    // request it applies to every later certificate check in the process, and
                    // nothing here resets it.
                    ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                }

                ftpRequest = (FtpWebRequest)WebRequest.Create(uri);
                ftpRequest.Credentials = new NetworkCredential(userID, password);
                // Binary mode leaves file bytes unchanged. KeepAlive false closes the control
                // connection after each request, so no state carries over between calls.
                ftpRequest.UseBinary = true;
                ftpRequest.UsePassive = true;
                ftpRequest.KeepAlive = false;
                ftpRequest.EnableSsl = enableSsl;
                ftpRequest.Method = requestMethod;
                return true;
            }
            catch (Exception ex)
            {
                // On failure the out parameter becomes null and false is returned, so callers skip
                // the operation entirely.
                ThrowException(ex.Message);
            }
            ftpRequest = null;
            return false;
        }

        /// <summary>
        /// Validate server certificate
        /// </summary>
        private static Boolean ValidateServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server only when the chain and name checks report no error at all.
            return (sslPolicyErrors == SslPolicyErrors.None);
        }

        /// <summary>
        /// Normalize the ftp realitive directory in case the given one has ill-format
        /// </summary>
        /// <param name="relativePath">Ftp realitive directory with many 'slash (/)'</param>
        /// <returns>the FTP realitive directory with only one 'slash (/)'</returns>
        private String NormalizeRelativeDirectory(String relativePath)
        {
            // Removes at most one leading and one trailing slash; inner slashes stay. For example,
            // "/com/org/" gives "com/org" and "//a" gives "/a". A path with no slash, or an empty
            // string, comes back unchanged.
            Int32 firstSlashIndex = relativePath.IndexOf('/');
            if (firstSlashIndex < 0)
            {
                return relativePath;
            }

            Int32 lastSlashIndex = relativePath.LastIndexOf('/');
            if ((firstSlashIndex == 0) && (lastSlashIndex == (relativePath.Length - 1)))
            {
                //first slash and last slash
                return relativePath.Substring(1, relativePath.Length - 2);
            }
            else if (firstSlashIndex == 0)
            {
                //first slash
                return relativePath.Substring(1, relativePath.Length - 1);
            }
            else if (lastSlashIndex == (relativePath.Length - 1))
            {
                //last slash
                return relativePath.Substring(0, relativePath.Length - 1);
            }
            else
            {
                return relativePath;
            }
        }

        /// <summary>
        /// Thrown the FTP client exception
        /// </summary>
        /// <param name="message"></param>
        private void ThrowException(String message)
        {
            // With no subscriber the message is dropped, and the caller sees only the failure
            // return value.
            if (ExceptionThrown != null)
            {
                ExceptionThrown(message);
            }
        }

        /// <summary>
        /// Implement exception delegate
        /// </summary>
        public event ExceptionThrownEventHandler ExceptionThrown;


        /// <summary>
        /// Upload localFilePath to ftp:/ftpIP/username/relativePath
        /// </summary>
        /// <param name="relativePath">FTP realitive directory</param>
        /// <param name="localFilePath">Local file's path, e.g. C://com/org/test.txt</param>
        /// <returns>Flag whether write a local file is complete.</returns>
        public Boolean Upload(String relativePath, String localFilePath)
        {
            return Upload(relativePath, localFilePath, false);
        }
        /// <summary>
        /// Upload localFilePath to ftp:/ftpIP/username/relativePath
        /// </summary>
        /// <param name="relativePath">FTP realitive directory</param>
        /// <param name="localFilePath">Local file's path, e.g. C://com/org/test.txt</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether write a local file is complete.</returns>
        public Boolean Upload(String relativePath, String localFilePath, Boolean enableSsl)
        {
            // Edge slashes are stripped here, so "/dir/f.bin" and "dir/f.bin" address the same
            // file.
            Uri uri = new Uri(url + NormalizeRelativeDirectory(relativePath));

            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.UploadFile, enableSsl, out ftpRequest))
            {
                Stream requestStream = null;
                try
                {
                    // The whole file is read into memory before the request stream is opened, so a
                    // missing local file fails before any connection is made.
                    byte[] fileContents = File.ReadAllBytes(localFilePath);

                    requestStream = ftpRequest.GetRequestStream();
                    requestStream.Write(fileContents, 0, fileContents.Length);
                    return true;
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    if (requestStream != null)
                    {
                        // The request stream is closed before the request is aborted.
                        requestStream.Close();
                        requestStream = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Delete the file from ftp:/ftpIP/username/relativePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <returns>Flag whether delete is complete.</returns>
        public Boolean Delete(String relativePath)
        {
            return Delete(relativePath, false);
        }

        /// <summary>
        /// Delete the file from ftp:/ftpIP/username/relativePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether delete is complete.</returns>
        public Boolean Delete(String relativePath, Boolean enableSsl)
        {
            // The path is appended as given, without NormalizeRelativeDirectory, so a leading '/'
            // yields a double slash after the host.
            Uri uri = new Uri(url + relativePath);
            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.DeleteFile, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;
                StreamReader reader = null;

                try
                {
                    // FtpWebRequest throws WebException for an error reply, so reaching the next
                    // line means the server accepted the command. The reply text is read and then
                    // discarded.
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    reader = new StreamReader(responseStream);
                    String reply = reader.ReadToEnd();
                    return true;
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    // Resources are released innermost first: reader, stream, response, then Abort
                    // drops the request's connection.
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rename the file from ftp:/ftpIP/username/relativePath to ftp:/ftpIP/username/newFilePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <param name="newFileName">FTP new file's path with its name, e.g. /com/org/test_1.txt</param>
        /// <returns>Flag whether rename is complete.</returns>
        public Boolean Rename(String relativePath, String newFileName)
        {
            return Rename(relativePath, newFileName, false);
        }

        /// <summary>
        /// Rename the file from ftp:/ftpIP/username/relativePath to ftp:/ftpIP/username/newFilePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <param name="newFileName">FTP new file's path with its name, e.g. /com/org/test_1.txt</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether rename is complete.</returns>
        public Boolean Rename(String relativePath, String newFileName, Boolean enableSsl)
        {
            Uri uri = new Uri(url + relativePath);
            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.Rename, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;
                StreamReader reader = null;

                try
                {
                    // Only the last segment of newFileName is sent as RenameTo, so the file stays
                    // in its directory. For example, "/com/org/test_1.txt" sends "test_1.txt".
                    Int32 lastSlashIndex = newFileName.LastIndexOf('/');
                    String newRelativeFileName = lastSlashIndex < 0 ? newFileName : newFileName.Substring(lastSlashIndex + 1);

                    ftpRequest.RenameTo = newRelativeFileName;
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    reader = new StreamReader(responseStream);
                    String info = reader.ReadToEnd();
                    return true;
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Download the file from ftp:/ftpIP/username/relativePath to localFilePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <param name="localFilePath">Local file's path, e.g. C://com/org/test.txt</param>
        /// <returns>Flag whether download is complete.</returns>
        public Boolean Download(String relativePath, String localFilePath)
        {
            return Download(relativePath, localFilePath, false);
        }

        /// <summary>
        /// Download the file from ftp:/ftpIP/username/relativePath to localFilePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <param name="localFilePath">Local file's path, e.g. C://com/org/test.txt</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether download is complete.</returns>
        public Boolean Download(String relativePath, String localFilePath, Boolean enableSsl)
        {
            Uri uri = new Uri(url + relativePath);
            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.DownloadFile, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;
                FileStream fileStream = null;

                try
                {
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    // FileMode.Create truncates an existing local file. If the transfer fails part
                    // way, the partial file remains after the finally block closes it.
                    fileStream = new FileStream(localFilePath, FileMode.Create);
                    Array.Clear(rxBuffer, 0, CONTENT_BUFFER_LENGTH);
                    // Read returns 0 only at end of stream. Each pass copies up to 2048 bytes and
                    // writes exactly readLength of them.
                    Int32 readLength = responseStream.Read(rxBuffer, 0, CONTENT_BUFFER_LENGTH);
                    while (readLength > 0)
                    {
                        fileStream.Write(rxBuffer, 0, readLength);
                        readLength = responseStream.Read(rxBuffer, 0, CONTENT_BUFFER_LENGTH);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream = null;
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Get file length of ftp:/ftpIP/username/relativePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <returns>Length of the file in bytes.</returns>
        public Int64 GetFileSize(String relativePath)
        {
            return GetFileSize(relativePath, false);
        }

        /// <summary>
        /// Get file length of ftp:/ftpIP/username/relativePath
        /// </summary>
        /// <param name="relativePath">FTP realitive file's path with its name, e.g. /com/org/test.txt</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Length of the file in bytes..</returns>
        public Int64 GetFileSize(String relativePath, Boolean enableSsl)
        {
            // Stays 0 on any failure, so the return value cannot tell an error from an empty file.
            Int64 length = 0;

            Uri uri = new Uri(url + relativePath);
            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.GetFileSize, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;

                try
                {
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    // The SIZE reply arrives as ContentLength; the response stream is opened only
                    // so it can be closed.
                    length = ftpResponse.ContentLength;
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Make directory on FTP directory (the parent directory should be existed)
        /// </summary>
        /// <param name="relativePath">Realitive make directory</param>
        /// <returns>Flag whether the directory is created successfully</returns>
        public Boolean MakeDir(String relativePath)
        {
            return MakeDir(relativePath, false);
        }

        /// <summary>
        /// Make directory on FTP directory (the parent directory should be existed)
        /// </summary>
        /// <param name="relativePath">Realitive make directory</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether the directory is created successfully</returns>
        public Boolean MakeDir(String relativePath, Boolean enableSsl)
        {
            // One level is created per call. Each missing parent must be made first, as
            // CheckDirectoryExistCreate does.
            Uri uri = new Uri(url + NormalizeRelativeDirectory(relativePath));
            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.MakeDirectory, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;
                StreamReader reader = null;

                try
                {
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    reader = new StreamReader(responseStream);
                    String info = reader.ReadToEnd();
                    return true;
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check whether the given directory exist (by using NLST method)
        /// </summary>
        /// <param name="relativePath">Realitive existed directory</param>
        /// <returns>Flag whether the directory is existed on FTP server</returns>
        public Boolean CheckDirectoryExist(String relativePath)
        {
            return CheckDirectoryExist(relativePath, false);
        }

        /// <summary>
        /// Check whether the given directory exist (by using NLST method)
        /// </summary>
        /// <param name="relativePath">Realitive existed directory</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether the directory is existed on FTP server</returns>
        public Boolean CheckDirectoryExist(String relativePath, Boolean enableSsl)
        {
            Uri uri = new Uri(url + NormalizeRelativeDirectory(relativePath));
            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.ListDirectory, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;

                try
                {
                    // Any successful NLST reply counts as the directory existing.
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    return true;
                }
                catch (WebException webEx)
                {
                    FtpWebResponse response = (FtpWebResponse)webEx.Response;
                    return (response != null) && (response.StatusCode != FtpStatusCode.ActionNotTakenFileUnavailable);
                }
                finally
                {
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check whether the given directory exist, otherwise create the directory.
        /// </summary>
        /// <param name="relativePath">Realitive existed directory</param>
        /// <returns>Flag whether the desirable directory is created or existed on FTP server</returns>
        public Boolean CheckDirectoryExistCreate(String relativePath)
        {
            return CheckDirectoryExistCreate(relativePath, false);
        }

        /// <summary>
        /// Check whether the given directory exist, otherwise create the directory.
        /// </summary>
        /// <param name="relativePath">Realitive existed directory</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>Flag whether the desirable directory is created or existed on FTP server</returns>
        public Boolean CheckDirectoryExistCreate(String relativePath, Boolean enableSsl)
        {
            String newRelativePath = NormalizeRelativeDirectory(relativePath);
            // Splits the path as given, not the normalized copy. So "/a/b" yields "", "a" and "b",
            // and the first check targets the base URL itself.
            String[] findChildDirectory = relativePath.Split('/');
            if (findChildDirectory.Length > 0)
            {
                String currentRelativePath = String.Empty;
                Int32 matchRelativeDirectory = 0;
                for (Int32 i = 0; i < findChildDirectory.Length; i++)
                {
                    // Builds cumulative prefixes, so "a/b/c" is checked as "a", then "a/b", then
                    // "a/b/c". Each parent is handled before its child.
                    currentRelativePath += (i == 0) ? findChildDirectory[i] : "/" + findChildDirectory[i];

                    // A level that cannot be created is not fatal. Later levels are still tried,
                    // but the count falls short and the result is false.
                    if (!CheckDirectoryExist(currentRelativePath, enableSsl))
                    {
                        if (MakeDir(currentRelativePath, enableSsl))
                        {
                            matchRelativeDirectory++;
                        }
                    }
                    else
                    {
                        matchRelativeDirectory++;
                    }
                }

                // True only if every level either already existed or was created.
                return (matchRelativeDirectory == findChildDirectory.Length);
            }
            return false;
        }


        /// <summary>
        /// Get the list of directory/file in the current working directory
        /// </summary>
        /// <returns>An hierarchical array of directory content</returns>
        public DirectoryContent[] GetDirectoryList()
        {
            return GetDirectoryList(false);
        }

        /// <summary>
        /// Get the list of directory/file in the current working directory
        /// </summary>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>An hierarchical array of directory content</returns>
        public DirectoryContent[] GetDirectoryList(Boolean enableSsl)
        {
            // Lists the root of the configured host.
            return GetDirectoryList(new Uri(url), enableSsl);
        }

        /// <summary>
        /// Get the list of directory/file in the relative directory
        /// </summary>
        /// <param name="uri">Web directory uri</param>
        /// <returns>An hierarchical array of directory content</returns>
        public DirectoryContent[] GetDirectoryList(Uri uri)
        {
            return GetDirectoryList(uri, false);
        }

        /// <summary>
        /// Get the list of directory/file in the relative directory
        /// </summary>
        /// <param name="uri">Web directory uri</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>An hierarchical array of directory content</returns>
        public DirectoryContent[] GetDirectoryList(Uri uri, Boolean enableSsl)
        {
            var directoryList = new List<DirectoryContent>();

            // A failed listing yields an empty or partial array, which reads as a directory with
            // fewer entries rather than as an error.
            String[] filesDetailList = GetFilesDetailList(uri, enableSsl);
            foreach (String fileInfo in filesDetailList)
            {
                // DOS listings put "<DIR>" after the date, so an index above 0 marks a directory.
                // The name is the trimmed text after the marker.
                Int32 match = fileInfo.IndexOf("<DIR>");
                if (match > 0)
                {
                    //DOS style listing
                    var directory = new DirectoryContent();
                    directory.Name = fileInfo.Substring(match + "<DIR>".Length).Trim();
                    directory.BaseUri = uri;
                    directory.IsDirectory = true;
                    // Recurses with one LIST request per subdirectory, so the whole tree below uri
                    // is fetched.
                    directory.Items = GetDirectoryList(directory.AbsolutePath, enableSsl);
                    directoryList.Add(directory);
                }
                else if (fileInfo.Trim().Substring(0, 1).ToUpper() == "D")
                {
                    //UNIX style listing
                    Int32 lastSpaceIndex = fileInfo.LastIndexOf(' ');
                    // In a Unix-style line starting with 'd', the name is the text after the last
                    // space.
                    String relativeDirectory = fileInfo.Substring(lastSpaceIndex).Trim();
                    // Recursing into "." or ".." would list the same or a parent directory again
                    // and never end.
                    if ((relativeDirectory != ".") && (relativeDirectory != ".."))
                    {
                        //skip the current and parent directory entries
                        var directory = new DirectoryContent();
                        directory.Name = relativeDirectory;
                        directory.BaseUri = uri;
                        directory.IsDirectory = true;
                        directory.Items = GetDirectoryList(directory.AbsolutePath, enableSsl);
                        directoryList.Add(directory);
                    }
                }
                else
                {
                    //file
                    Int32 lastSpaceIndex = fileInfo.LastIndexOf(' ');
                    // Any line that matches neither form is treated as a file, named by the text
                    // after its last space.
                    String fileName = fileInfo.Substring(lastSpaceIndex).Trim();
                    var file = new DirectoryContent();
                    file.Name = fileName;
                    file.BaseUri = uri;
                    file.IsDirectory = false;
                    file.Items = null;
                    directoryList.Add(file);
                }
            }

            return directoryList.ToArray();
        }

        /// <summary>
        /// Gets the detailed list of files in the given directory
        /// </summary>
        /// <param name="uri">web uri</param>
        /// <param name="enableSsl">Enable TLS/SSL session</param>
        /// <returns>An array of file detail lines.</returns>
        private String[] GetFilesDetailList(Uri uri, Boolean enableSsl)
        {
            var detailFiles = new List<String>();

            FtpWebRequest ftpRequest;
            if (InitializeFtpRequest(uri, WebRequestMethods.Ftp.ListDirectoryDetails, enableSsl, out ftpRequest))
            {
                FtpWebResponse ftpResponse = null;
                Stream responseStream = null;
                StreamReader reader = null;

                try
                {
                    ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    responseStream = ftpResponse.GetResponseStream();
                    // Encoding.Default is the local system code page, so non-ASCII names are
                    // decoded with that code page.
                    reader = new StreamReader(responseStream, Encoding.Default);
                    String info = reader.ReadLine();
                    while (info != null)
                    {
                        detailFiles.Add(info);
                        info = reader.ReadLine();
                    }
                    // If an exception interrupts reading, the lines read so far are still returned
                    // below as a partial listing.
                    return detailFiles.ToArray();
                }
                catch (Exception ex)
                {
                    ThrowException(ex.Message);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                        ftpResponse = null;
                    }
                    if (ftpRequest != null)
                    {
                        ftpRequest.Abort();
                        ftpRequest = null;
                    }
                }
            }
            return detailFiles.ToArray();
        }
    }
}
