/*
 * A generic client that carries objects over a TCP socket as one JSON document per line. Connect,
 * SendMessage and the reader thread never raise events themselves. Instead they push closures onto
 * a shared queue, and Update drains that queue, so handlers run only on the thread that calls
 * Update. The current TcpClient in tcp also marks which connection is live. A reader thread whose
 * client is no longer tcp stays silent, so reconnecting or disconnecting does not report stale
 * errors or clear the open flag.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Norvelia.Core.Client.TCP
{
    /// <summary>
    /// TCP client that sends and receives objects of type T as newline-delimited JSON.
    /// Reading happens on a background thread; every event is raised from Update(), on the frame loop.
    /// </summary>
    public class JsonTCPClient<T> where T : class
    {
        public event Action<string> OnDebugMessage;
        public event Action<Exception> OnError;
        public event Action<T> OnMessageRecieved;

        /// <summary>
        /// This queue is written from the reader thread, the thread calling Connect and any sending
        /// thread, so it must be a concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
        private readonly object sendLock = new object();
        private TcpClient tcp;
        private StreamWriter writer;
        private volatile bool open;

        public bool isConnected { get { return open; } }

        public void Connect(string host, int port)
        {
            // Any previous connection is dropped first, and its reader thread then finds its
            // client is no longer tcp and ends quietly.
            Disconnect();
            try
            {
                var client = new TcpClient();
                // The call blocks the caller until the connection succeeds or throws. On failure
                // tcp stays null and open stays false, and the error surfaces only at the next
                // Update.
                client.Connect(host, port);
                tcp = client;
                writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                open = true;
                var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                new Thread(() => Read(client, reader)) { IsBackground = true, Name = "JsonTCPClient" }.Start();
                pending.Enqueue(() => Raise(OnDebugMessage, string.Format("Connected to {0}:{1}", host, port)));
            }
            catch (Exception e)
            {
                pending.Enqueue(() => Raise(OnError, e));
            }
        }

        private void Read(TcpClient client, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) { continue; }
                    try
                    {
                        // A line that fails to deserialize is reported and skipped, and the loop
                        // goes on to the next line.
                        T message = JsonConvert.DeserializeObject<T>(line);
                        pending.Enqueue(() => Raise(OnMessageRecieved, message));
                    }
                    catch (Exception e)
                    {
                        pending.Enqueue(() => Raise(OnError, e));
                    }
                }
            }
            catch (Exception e)
            {
                // Closing the socket in Disconnect makes ReadLine throw here, and the comparison
                // keeps that expected failure of an old connection from being reported.
                if (client == tcp) { pending.Enqueue(() => Raise(OnError, e)); }
            }

            if (client == tcp)
            {
                open = false;
                pending.Enqueue(() => Raise(OnDebugMessage, "Disconnected"));
            }
        }

        public void SendMessage(T message)
        {
            if (!open)
            {
                pending.Enqueue(() => Raise(OnError, new InvalidOperationException("Not connected")));
                return;
            }
            try
            {
                lock (sendLock) { writer.WriteLine(JsonConvert.SerializeObject(message)); }
            }
            catch (Exception e)
            {
                pending.Enqueue(() => Raise(OnError, e));
            }
        }

        /// <summary>
        /// Raises the events queued since the last call. Call once per frame.
        /// </summary>
        public void Update()
        {
            Action next;
            while (pending.TryDequeue(out next)) { next(); }
        }

        public void Disconnect()
        {
            // The fields are cleared before the socket is closed, so this client's reader thread,
            // once unblocked, finds client != tcp and exits without raising events.
            var client = tcp;
            tcp = null;
            writer = null;
            open = false;
            if (client != null) { client.Close(); }
        }

        private static void Raise<TArg>(Action<TArg> handler, TArg arg)
        {
            if (handler != null) { handler(arg); }
        }
    }
}
