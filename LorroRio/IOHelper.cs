/*
 * Keeps a zipped database file in ResourcesFolder in step with a copy on a web server, and posts
 * user data to the same server. UpdateIsRequired compares the server file's Last-Modified time
 * with the local file's write time, and it also starts a background usage report.
 * DownloadFileFromWeb then fetches into a temporary file and swaps it in, keeping the old file as
 * a backup that RestoreBackup can put back. SendUserParts checks reachability with a ping, then
 * sends each part row through Post and counts every answer other than OK. The static properties
 * must be set before these methods run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Data;
using QuaraVel.Application.Resources;
using ICSharpCode.SharpZipLib.Zip;
using QuaraVel.Core.Repositories;

namespace LorroRio
{
    public static class IOHelper
    {
        [Obsolete("IoC")]
        public static IPreferencesRepository PreferencesRepository { get; set; }

        [Obsolete("IoC")]
        public static ICadFacade CadFacade { get; set; }

        [Obsolete("IoC")]
        public static string ResourcesFolder { get; set; }

        public static string DbFileLocalName
        {
            get { return "database.zip"; }
        }
        private const string dbFileLocal_tempName = "database.zip.temp";
        private const string dbFileLocal_backupName = "database.zip.backup";

        /// <summary>
        /// Метод отправляет id пользователя на сервер, чтобы определить кол-во активных пользователей.
        /// </summary>
        private static void SendUserInfo()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://service.example/stat.php");
            string postData = "user_id=" + PreferencesRepository.GetPreferences().UserID + "&location=" + PreferencesRepository.GetPreferences().Location + "&cad_name=" + CadFacade.GetCadName() + "&version=" + CadFacade.GetAssemblyVersion();
            byte[] data = Encoding.ASCII.GetBytes(postData);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;
            // Any failure while sending or reading the response is dropped, so a failed report
            // never reaches the caller.
            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                // The response is closed so that the connection goes back to the pool.
                request.GetResponse().Close();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Метод проверяет, необходимо ли обновление базы данных
        /// </summary>
        /// <returns>Необходимо ли обновление?</returns>
        public static bool UpdateIsRequired(String serverFileName)
        {
            //Отправим id пользователя на сервер, чтобы определить кол-во активных пользователей
            new Task(SendUserInfo).Start();

            // The usage report started above runs on its own task and is not awaited, so its
            // outcome has no effect on the result.
            string url = Path.Combine("http://service.example/images/download/", serverFileName);
            DateTime? lastModified = null;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Only an OK status sets lastModified. Any other status leaves it null, which
                    // makes the method return false below.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        if (lastModified.ToString() != response.Headers.Get("Last-Modified"))
                        {
                            lastModified = response.LastModified;
                        }
                    }
                    request.Abort();
                }
            }
            catch
            {
                // GetResponse throws WebException on network errors and on error statuses, so an
                // unreachable server means no update is reported.
                return false;
            }

            // For a missing local file, GetLastWriteTime returns a very early fixed time instead
            // of throwing. Any server date then counts as newer, and an update is reported.
            DateTime localModified = File.GetLastWriteTime(Path.Combine(ResourcesFolder, DbFileLocalName));
            if (!lastModified.HasValue)
            {
                return false;
            }
            else if ((DateTime.Compare(lastModified.Value, localModified) > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Метод скачивает файл с сайта.
        /// </summary>
        /// <param name="serverFileName">Имя файла на сайте.</param>
        /// <returns>Успешно ли прошло скачивание?</returns>
        public static bool DownloadFileFromWeb(String serverFileName)
        {
            string url = Path.Combine("http://service.example/images/download/", serverFileName);
            string localFileName = Path.Combine(ResourcesFolder, DbFileLocalName);
            string tempFileName = Path.Combine(ResourcesFolder, dbFileLocal_tempName);
            string backupFileName = Path.Combine(ResourcesFolder, dbFileLocal_backupName);
            WebClient webClient = new WebClient();
            try
            {
                using (webClient)
                {
                    // Downloading into the temporary name means a failed or partial transfer
                    // leaves the current database file untouched.
                    webClient.DownloadFile(new Uri(url), tempFileName);
                }
                // A file of 1024 bytes or less is not installed and false is returned; the
                // temporary file stays until the next download overwrites it. Otherwise
                // File.Replace puts the new file under the local name and moves the old one to the
                // backup name, overwriting any earlier backup.
                if (File.Exists(tempFileName) && (new FileInfo(tempFileName).Length > 1024))
                {
                    // The first download has no local file to replace or back up.
                    if (File.Exists(localFileName))
                        File.Replace(tempFileName, localFileName, backupFileName);
                    else
                        File.Move(tempFileName, localFileName);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Метод возвращает файл базы данных из резервной копии.
        /// Резервная копия создаётся при каждом обновлении базы данны.
        /// </summary>
        public static void RestoreBackup()
        {
            // File.Replace moves the backup content under the local name, and the backup file is
            // gone afterwards, so a second restore throws FileNotFoundException. File.Replace also
            // throws when the local file does not exist.
            string localFileName = Path.Combine(ResourcesFolder, DbFileLocalName);
            string backupFileName = Path.Combine(ResourcesFolder, dbFileLocal_backupName);
            if (!File.Exists(backupFileName))
            {
                throw new FileNotFoundException();
            }
            File.Replace(backupFileName, localFileName, null);
        }

        /// <summary>
        /// Posts a form-encoded UTF-8 body and returns a single string. That string is the server's
        /// answer from a custom response header, "Error" when that header is missing or empty, or a
        /// message text when sending or receiving fails. Callers can tell success only by comparing
        /// the result with "OK". The timeout is 100000 ms, that is 100 seconds.
        /// </summary>
        public static string Post(String Data)
        {
            WebRequest req = WebRequest.Create(@"http://service.example/addelements.php");
            req.Method = "POST";
            req.Timeout = 100000;
            req.ContentType = "application/x-www-form-urlencoded";
            byte[] sentData = Encoding.UTF8.GetBytes(Data);
            req.ContentLength = sentData.Length;
            try
            {
                using (Stream sendStream = req.GetRequestStream())
                {
                    sendStream.Write(sentData, 0, sentData.Length);
                }
            }
            catch (Exception exc)
            {
                return "Ошибка подключения: " + exc.Message;
            }
            string answer = string.Empty;
            try
            {
                using (HttpWebResponse res = req.GetResponse() as HttpWebResponse)
                {
                    // Error statuses already throw from GetResponse and land in the catch, so this
                    // branch sees only other non-200 codes, such as 204.
                    if (res.StatusCode != HttpStatusCode.OK)
                    {
                        string Message = "HttpWebResponse.StatusCode = " + res.StatusCode.ToString();
                        res.Close();
                        return Message;
                    }

                    answer = res.GetResponseHeader("X-QuaraVelPost");

                    if (String.IsNullOrEmpty(answer)) answer = "Error";
                }
            }
            catch (Exception e)
            {
                return "Ошибка: " + e.Message;
            }
            return answer;
        }

        /// <summary>
        /// Метод проверяет, возможно ли открыть файл для записи.
        /// </summary>
        /// <param name="path">Полный путь до файла, который нужно проверить.</param>
        /// <returns><c>True</c>, если файл позволяет открыть его для записи. Иначе возвращается <c>False</c>.</returns>
        public static bool CanWrite(string path)
        {
            // FileMode.Open with FileShare.None fails when the file is missing, is read-only or is
            // held open elsewhere in any mode. True therefore means exclusive read-write access
            // was possible at that moment. The file is never created.
            try
            {
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                fs.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Метод отправляент на сервер комплектующие из базы данных пользователя (есть функционал QuaraVel - вид позиции "R").
        /// </summary>
        /// <param name="userParts">Таблица "lep_dataset_1.user_parts" базы данных.</param>
        public static void SendUserParts(DataTable userParts)
        {
            #region Проверка подключения к сервису обновления
            try
            {
                // Ping.Send throws when the host cannot be resolved or the ping cannot run, and
                // the catch reports that in a message box. A completed ping with any status other
                // than Success stops here as well.
                if (new System.Net.NetworkInformation.Ping().Send("service.example").Status != IPStatus.Success)
                {
                    MessageBox.Show("Нет соединения с service.example", "Подключение", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Произошла ошибка:" + Environment.NewLine + ex.Message, Res_Strings.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                return;
            }
            #endregion
            
            CadFacade.WriteMessage("Отправка комплектующих в общую базу:" );
            CadFacade.WriteMessage("--------------------------");
            CadFacade.WriteMessage(@"Марка               Статус");
            CadFacade.WriteMessage("--------------------------");
            int failedCount = 0;

            // CurrentRows skips rows marked Deleted, so removed parts are not sent.
            foreach (DataRow r in userParts.Select(null, null, DataViewRowState.CurrentRows))
            {
                string weightText = string.Empty;
                double? weight = r.Field<double?>("weight");
                if (weight.HasValue)
                {
                    // A fixed en-US culture gives a dot as the decimal separator whatever the
                    // user's culture, so the value is sent as 12.5 rather than 12,5. A null weight
                    // is sent as an empty value.
                    weightText = weight.Value.ToString(new CultureInfo("en-US"));
                }
                // Each value is URL-encoded, so "&", "=" or "+" in a name stays in its field.
                string ans = LorroRio.IOHelper.Post("user_id=" + WebUtility.UrlEncode(PreferencesRepository.GetPreferences().UserID) + "&email=" + WebUtility.UrlEncode(PreferencesRepository.GetPreferences().Email) + "&id_default_heading=" + r.Field<int>("id_default_heading").ToString() + "&id_element=" + WebUtility.UrlEncode(r.Field<string>("id_element")) + "&longName=" + WebUtility.UrlEncode(r.Field<string>("longName")) + "&language=" + PreferencesRepository.GetPreferences().Culture.TwoLetterISOLanguageName + "&code=" + WebUtility.UrlEncode(r.Field<string>("code")) + "&originFactory=" + WebUtility.UrlEncode(r.Field<string>("originFactory")) + "&unit=" + WebUtility.UrlEncode(r.Field<string>("unit")) + "&weight=" + weightText);

                // Any answer other than exactly OK counts as a failure, including Post's error
                // texts. The loop still goes on to the next row and prints each answer.
                if (ans != "OK")
                {
                    failedCount++;
                }
                CadFacade.WriteMessage(String.Format("{0}\t\t- {1}", r.Field<string>("id_element"), ans));
            }
            // One summary message follows the per-row log: information when no post failed, which
            // includes a table with no rows, and otherwise a warning that points to the
            // command-line report.
            if (failedCount == 0)
            {
                System.Windows.MessageBox.Show("Таблица успешно отправлена.", Res_Strings.Information, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show("В процессе отправки возникли ошибки.\nОтчет выведен в командную строку.", Res_Strings.Warning, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }

    }
}
