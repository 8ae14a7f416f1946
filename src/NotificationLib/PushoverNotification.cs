/*
 * Delivers a notification by posting a form to the Pushover messages API, and tells the queue
 * whether it is done. The constructor stores the config and user key. Send builds the form from
 * config and notification fields, adding device and sound only when set. It counts a completed
 * upload, a 200 or a 4xx reply as done, and anything else as a retry.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace NotificationLib
{
    public class PushoverNotification : Notification
    {
        public PushoverNotification() { }

        public PushoverNotification(PushoverNotificationConfig config, string userKey, string title, string message)
        {
            Config = config;
            Title = title;
            Message = message;
            UserKey = userKey;
        }

        private PushoverNotificationConfig Config { get; set; }
        public string UserKey { get; set; }

        public override Boolean Send()
        {
            // The enum's numeric value as text, e.g. Emergency becomes "2" and Low "-1"; it comes
            // from Config, not from this notification's Priority.
            String priority = ((Int16)Config.Priority).ToString();

            NameValueCollection form = new NameValueCollection
                                       {
                                           {"token", Config.ApiKey},
                                           {"user", UserKey},
                                           {"message", Message},
                                           {"title", Title},
                                           {"priority", priority}
                                       };

            if (Config.Device != null)
                form.Add("device", Config.Device);

            if (Config.Sound != null)
                form.Add("sound", Config.Sound);

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.UploadValues(Config.ApiUrl, form);
                }
                catch (System.Net.WebException Wex)
                {
                    // Response is null when no HTTP reply arrived, such as on a connection
                    // failure, which falls through to false.
                    var resp = Wex.Response as System.Net.HttpWebResponse;
                    if (resp != null)
                    {
                        int status = (int)resp.StatusCode;

                        // these are successful enough replies... we're 'done enough' at this point, and
                        // should not attempt to retry the request
                        if (status == 200 || (status >= 400 && status < 500))
                            return true;
                    }

                    // Other statuses, such as 5xx, and failures with no response return false so the
                    // queue retries.
                    return false;
                }
            }

            // Reached only when the upload completed without an exception.
            return true;
        }
    }
}
