/*
 * Hosts a local HTTP server and a set of background daemons. Start reads the route table from
 * Routes.xml, opens an HttpListener on the configured Host and starts the Listen thread, then
 * builds and starts each active daemon of Daemons.xml. Listen hands every request to a thread-pool
 * worker in Serve, which creates a resolver for the route's class and writes its answer.
 * RequestStop stops the daemons and closes the listener, which ends Listen; IsAlive reports
 * whether any started thread still runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    /// <summary>
    /// The agent that SmartAgentBootCore creates: serves the routes of Routes.xml on Host and runs the active
    /// daemons of Daemons.xml, each on its own thread.
    /// </summary>
    public class SmartAgent : ISmartAgent
    {
        private const string CONFIG_KEY_PATH_CONFIG = "PathConfig";
        private const string CONFIG_KEY_HOST = "Host";
        private const string ROUTES_FILENAME = "Routes.xml";
        private const string DAEMONS_FILENAME = "Daemons.xml";

        /// <summary>
        /// Maps a route path to a class name. Paths compare ignoring case, so /scanner and /Scanner
        /// reach the same resolver, and a path listed twice keeps the last class.
        /// </summary>
        private readonly Dictionary<string, string> routes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IDaemonExecutor> daemons = new List<IDaemonExecutor>();
        /// <summary>
        /// Every thread started through StartThread, the listener's and each daemon's; IsAlive
        /// scans this list under its lock.
        /// </summary>
        private readonly List<Thread> threads = new List<Thread>();
        private HttpListener listener;
        /// <summary>
        /// Marked volatile so that IsShuttingDown, called from other threads, sees the flag as soon
        /// as RequestShutdown sets it.
        /// </summary>
        private volatile bool shuttingDown;

        public SmartAgentCommonCore.SmartAgentUtils.LogType LogType { get; set; }

        public string owner { get; set; }

        public bool service { get; set; }

        public void Start()
        {
            // The config folder is the entry assembly's folder plus the PathConfig setting, with a
            // trailing separator so the file names can be appended.
            string pathConfig = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar +
                                ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] + Path.DirectorySeparatorChar;

            XmlDocument doc = new XmlDocument();
            doc.Load(pathConfig + ROUTES_FILENAME);
            // The route table is filled before the listener starts and is only read afterwards, so
            // Serve needs no lock on it. A route without path or clazz throws and aborts Start.
            foreach (XmlNode node in doc.SelectNodes("routes/route"))
            {
                routes[node.Attributes["path"].Value] = node.Attributes["clazz"].Value;
            }

            // Read from the file, as ListenerConfiguration writes it, so that a reboot after a port change sees the new Host.
            string host = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location).AppSettings.Settings[CONFIG_KEY_HOST].Value;
            listener = new HttpListener();
            // HttpListener prefixes must end in a slash; Host is taken without one and the slash
            // is added here.
            listener.Prefixes.Add(host + "/");
            listener.Start();
            StartThread(Listen);
            SmartAgentUtils.Instance.WriteLog("SmartAgent in ascolto su " + host, LogType);

            doc.Load(pathConfig + DAEMONS_FILENAME);
            // Only daemons whose active attribute is exactly 'true' are started. For each one, its
            // params/param pairs are collected, and a repeated name keeps its last value.
            foreach (XmlNode node in doc.SelectNodes("daemons/daemon[@active='true']"))
            {
                Daemon daemon = new Daemon { Clazz = node.Attributes["clazz"].Value, Active = true };
                foreach (XmlNode param in node.SelectNodes("params/param"))
                {
                    daemon.Parameters[param.Attributes["name"].Value] = param.Attributes["value"].Value;
                }
                StartDaemon(daemon);
            }
        }

        public void RequestStop()
        {
            SmartAgentUtils.Instance.WriteLog("SmartAgent in arresto", LogType);
            lock (daemons)
            {
                foreach (IDaemonExecutor daemon in daemons)
                {
                    daemon.Stop();
                }
            }
            if (listener != null)
            {
                listener.Close();
            }
        }

        public void RequestShutdown()
        {
            shuttingDown = true;
            RequestStop();
        }

        public bool IsAlive()
        {
            lock (threads)
            {
                return threads.Exists(t => t.IsAlive);
            }
        }

        public bool IsShuttingDown()
        {
            return shuttingDown;
        }

        private void StartDaemon(Daemon daemon)
        {
            try
            {
                IDaemonExecutor executor = (IDaemonExecutor)Activator.CreateInstance(FindType(daemon.Clazz), true);
                executor.Agent = this;
                foreach (KeyValuePair<string, string> param in daemon.Parameters)
                {
                    // Each parameter sets the public property of the same name to its string
                    // value. A missing or non-string property throws, and the catch below logs it
                    // and skips this daemon while the others still start.
                    executor.GetType().GetProperty(param.Key).SetValue(executor, param.Value);
                }
                lock (daemons)
                {
                    // Added before its thread starts, so a RequestStop from this point on reaches
                    // it even if Execute has not begun yet.
                    daemons.Add(executor);
                }
                StartThread(executor.Execute);
                SmartAgentUtils.Instance.WriteLog("Daemon " + daemon.Clazz + " avviato", LogType);
            }
            catch (Exception e)
            {
                SmartAgentUtils.Instance.WriteLog("Daemon " + daemon.Clazz + " non avviato: " + e.Message, LogType);
            }
        }

        private void StartThread(ThreadStart start)
        {
            Thread thread = new Thread(start) { IsBackground = true };
            lock (threads)
            {
                threads.Add(thread);
            }
            thread.Start();
        }

        private void Listen()
        {
            while (true)
            {
                // Declared inside the loop, so each queued lambda captures its own request and not
                // a later one.
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed by RequestStop.
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            RouteResolverResponse response;
            try
            {
                string clazz;
                if (routes.TryGetValue(path, out clazz))
                {
                    // A new resolver is made for each request, so state a resolver keeps in
                    // fields, like ScannerRouteResolver's response, is not shared across requests.
                    IRouteResolver resolver = (IRouteResolver)Activator.CreateInstance(FindType(clazz), true);
                    response = resolver.SendResponse(this, context);
                }
                else
                {
                    response = new RouteResolverResponse(404, JsonConvert.SerializeObject("Route " + path + " non configurata"));
                }
            }
            catch (Exception e)
            {
                SmartAgentUtils.Instance.WriteLog("Errore route " + path + ": " + e, LogType);
                response = new RouteResolverResponse(500, JsonConvert.SerializeObject(e.Message));
            }
            // A resolver that returns null or leaves Status at 0 is answered with a 500 rather
            // than an empty reply.
            if (response == null || response.Status == 0)
            {
                response = new RouteResolverResponse(500, JsonConvert.SerializeObject("Nessuna risposta dalla route " + path));
            }

            try
            {
                byte[] body = Encoding.UTF8.GetBytes(response.Message ?? "");
                context.Response.StatusCode = response.Status;
                context.Response.ContentType = "application/json; charset=utf-8";
                // The length comes from the UTF-8 bytes, not the string length, so a message with
                // non-ASCII characters is sent with its full byte count.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                // The client went away, or the listener was closed while the route ran (e.g. /Listener).
                SmartAgentUtils.Instance.WriteLog("Risposta route " + path + " non inviata: " + e.Message, LogType);
            }
        }

        /// <summary>
        /// The assemblies are loaded from bytes, so a type is looked for in this one first, then in the others.
        /// </summary>
        private Type FindType(string clazz)
        {
            // The agent's own assembly is searched first. The loop only fills type while it is
            // still null, so the first assembly that has the class wins. An unknown name throws
            // TypeLoadException, which Serve turns into a 500 and StartDaemon logs.
            Type type = GetType().Assembly.GetType(clazz);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = type ?? assembly.GetType(clazz);
            }
            if (type == null)
            {
                throw new TypeLoadException("Classe " + clazz + " non trovata");
            }
            return type;
        }
    }
}
