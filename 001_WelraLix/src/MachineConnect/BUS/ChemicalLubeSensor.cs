/*
 * Static helpers for calling a sensor hub web service, loading CSV files into a DataTable and
 * sending mail through Amazon SES. The two HTTP methods build their URL from the SensorHubHost
 * setting, send a credential header and return the raw response body as text. The mail helper
 * copies a System.Net.Mail message into a MimeKit message, serializes it and submits it as a raw
 * SES email.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Net.Mail;
using MimeKit;
using MimeKit.Text;
using Amazon.SimpleEmail.Model;
using Amazon;
using Amazon.SimpleEmail;

namespace WelraLix.MachineConnect.BUS
{
    public static class ChemicalLubeSensor
    {
        /// <summary>
        /// Sends the content as ASCII bytes, so any character outside ASCII arrives as '?'. A
        /// non-success HTTP status makes GetResponse throw WebException, which is not caught here.
        /// </summary>
        public static string Post(string content, string apikey)
        {
            //http://www.codeguru.com/columns/dotnet/making-post-requests-to-asp.net-applications-using-.net.html
            //http://msdn.microsoft.com/en-us/library/debx8sh9.aspx#Y2399

            WebRequest request = WebRequest.Create(My.Settings.Default.SensorHubHost + "sensor/acc");
            request.Headers.Add("x-api-key", apikey);

            var encodedData = System.Text.Encoding.ASCII.GetBytes(content);
            request.Method = "POST";
            request.ContentLength = encodedData.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(encodedData, 0, encodedData.Length);
            }

            WebResponse response = request.GetResponse();
            string res = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();
            return res;
        }

        /// <summary>
        /// The username is appended to the query string as given, and the token is sent verbatim as
        /// the Authorization header. The response body is returned unparsed.
        /// </summary>
        public static string GetUser(string username, string token)
        {
            //http://www.codeguru.com/columns/dotnet/making-post-requests-to-asp.net-applications-using-.net.html
            //http://msdn.microsoft.com/en-us/library/debx8sh9.aspx#Y2399

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(My.Settings.Default.SensorHubHost + "env/acc/user/details?un=" + username);
            request.Headers.Add("Authorization", token);
            request.Headers.Add("Accept-Language", "en-US,en;q=0.8");
            request.Accept = "*/*";
            request.Headers.Add("ContentType", "application/json");
            request.Method = "GET";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string res = sr.ReadToEnd();
            response.Close();
            return res;
        }

        /// <summary>
        /// Extension on a file path: the first line gives the column names, and each later line is
        /// split on every comma. A line with fewer fields than there are headers throws
        /// IndexOutOfRangeException, and extra fields are ignored. An empty file makes ReadLine
        /// return null, so the Split call throws.
        /// </summary>
        public static DataTable FromCSV(this string strFilePath)
        {
            DataTable dt = new DataTable();
            using (StreamReader sr = new StreamReader(strFilePath))
            {
                string[] headers = sr.ReadLine().Split(',');

                foreach (string header in headers)
                {
                    dt.Columns.Add(header);
                }
                while (!sr.EndOfStream)
                {
                    string[] rows = sr.ReadLine().Split(',');
                    DataRow dr = dt.NewRow();
                    for (int i = 0; i < headers.Length; i++)
                    {
                        dr[i] = rows[i];
                    }
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// Copies the To, Cc, Bcc and Reply-To addresses without display names and keeps the
        /// subject. The body is always treated as HTML, whatever IsBodyHtml says, and a
        /// List-Unsubscribe mailto header is added. Returns the SES message id on success and the
        /// string "0" on any failure, so callers must check for "0" rather than catch an exception.
        /// </summary>
        public static string AwsSendRawMail(MailMessage mailMessage, string emailFromAddress)
        {
            try
            {
                var emailAddressTo = mailMessage.To.Select((a) => a.Address).ToList();
                var emailAddressCc = mailMessage.CC.Select((a) => a.Address).ToList();
                var emailAddressBcc = mailMessage.Bcc.Select((a) => a.Address).ToList();
                var emailAddressReplyTo = mailMessage.ReplyToList.Select((a) => a.Address).ToList();

                //--- Create a new message and set the sender, recipient, subject and body

                var msg = new MimeKit.MimeMessage();
                msg.From.Add(new MailboxAddress(string.Empty, emailFromAddress));

                foreach (string emailAddress in emailAddressTo)
                    msg.To.Add(new MailboxAddress(string.Empty, emailAddress));

                foreach (string emailAddress in emailAddressCc)
                    msg.Cc.Add(new MailboxAddress(string.Empty, emailAddress));

                foreach (string emailAddress in emailAddressBcc)
                    msg.Bcc.Add(new MailboxAddress(string.Empty, emailAddress));

                foreach (string emailAddress in emailAddressReplyTo)
                    msg.ReplyTo.Add(new MailboxAddress(string.Empty, emailAddress));

                msg.Subject = mailMessage.Subject;

                var bodyBuilder = new BodyBuilder();
                bodyBuilder.HtmlBody = mailMessage.Body;

                msg.Body = bodyBuilder.ToMessageBody();

                var unsubscribeEmail = "reply@sensorhub-mail.example";
                msg.Headers.Add(HeaderId.ListUnsubscribe, "<mailto:" + unsubscribeEmail + "?subject=unsubscribe&body=unsubscribe>");

                // WriteTo serializes the full MIME message, headers included, into memory, and
                // that stream becomes the raw message data for SES.
                var outStream = new MemoryStream();
                msg.WriteTo(outStream);

                // Create and send email

                var ses = new AmazonSimpleEmailServiceClient(Convert.ToString(My.Settings.Default.awsAccessKeyDev),
                	Convert.ToString(My.Settings.Default.awsSecretKeyDev), RegionEndpoint.USEast1);


                SendRawEmailRequest rawRequest = new SendRawEmailRequest
                {
                    RawMessage = new RawMessage()
                    {
                        Data = outStream
                    }
                };
                // Sends through the client built above, which takes its credentials from the
                // settings and uses the US East 1 region.
                var response = ses.SendRawEmail(rawRequest);

                var messageId = response.SendRawEmailResult.MessageId;

                return messageId;
            }
            catch (Exception)
            {
                return "0";
            }
        }
    }
}
