// Stands in for the Pushover API: takes the messages form POST on HttpListener at a URL it is given.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace NotificationLib.Stubs
{
    /// <summary>
    /// Answers 200 and keeps the form when token and user are the ones it is given and message is not
    /// empty; else 400, naming what is wrong.
    /// </summary>
    public class PushoverStandIn
    {
        public List<NameValueCollection> Messages { get; private set; }

        private HttpListener Listener;
        private string Token;
        private string UserKey;

        public PushoverStandIn(string url, string token, string userKey)
        {
            Messages = new List<NameValueCollection>();
            Token = token;
            UserKey = userKey;

            Listener = new HttpListener();
            Listener.Prefixes.Add(url);
            Listener.Start();

            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                Answer(Listener.GetContext());
            }
        }

        private void Answer(HttpListenerContext context)
        {
            NameValueCollection form;

            using (StreamReader reader = new StreamReader(context.Request.InputStream))
            {
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            }

            List<string> errors = new List<string>();

            if (form["token"] != Token)
                errors.Add("application token is invalid");
            if (form["user"] != UserKey)
                errors.Add("user identifier is invalid");
            // Only a blank message is rejected here, while the real Pushover API also rejects
            // messages and titles that are too long.
            if (String.IsNullOrEmpty(form["message"]))
                errors.Add("message cannot be blank");

            string body;

            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/1/messages.json")
            {
                context.Response.StatusCode = 404;
                body = "{\"status\":0,\"errors\":[\"not found\"]}";
            }
            else if (errors.Count > 0)
            {
                context.Response.StatusCode = 400;
                body = "{\"status\":0,\"errors\":[\"" + String.Join("\",\"", errors) + "\"]}";
            }
            else
            {
                lock (Messages)
                {
                    Messages.Add(form);
                }

                Console.WriteLine("push:");
                foreach (string key in form)
                    Console.WriteLine("  " + key + ": " + form[key]);

                context.Response.StatusCode = 200;
                body = "{\"status\":1}";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
