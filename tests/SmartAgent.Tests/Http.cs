/*
 * Gives the tests two HTTP helpers for calling the agent. Send issues a GET or a form POST and
 * returns the status and body even for error statuses. Background runs a blocking call on a
 * dedicated thread and exposes its result as a task, so a test can act, for instance click a
 * dialog, while the call waits.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SmartAgent.Tests
{
    public static class Http
    {
        /// <summary>Runs a call on its own thread: the pool's threads may all be reading programs' output.</summary>
        public static System.Threading.Tasks.Task<T> Background<T>(Func<T> call)
        {
            // The completion source carries either the call's result or its exception. Wait or
            // Result on the task then surfaces a failure, wrapped in an AggregateException.
            var done = new System.Threading.Tasks.TaskCompletionSource<T>();
            new System.Threading.Thread(() =>
            {
                try
                {
                    done.SetResult(call());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }).Start();
            return done.Task;
        }

        /// <summary>Sends a request (a POST when a body is given); the answer is the status and the body, error statuses included.</summary>
        public static Tuple<int, string> Send(string url, string body = null, string contentType = "application/x-www-form-urlencoded")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Sixty seconds. When it expires, GetResponse throws a WebException that carries no
            // response, and the catch filter below lets that exception through.
            request.Timeout = 60000;
            request.UserAgent = "SmartAgent.Tests";
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.Method = "POST";
                request.ContentType = contentType;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return Tuple.Create((int)response.StatusCode, reader.ReadToEnd());
            }
        }
    }
}
