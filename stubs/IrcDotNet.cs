// Stand-in for the IrcDotNet library (not served here): a small IRC client over TCP
// with only the members TwiChaDash calls. It speaks plain IRC to any server, such as ngircd.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IrcDotNet
{
    public class IrcUserRegistrationInfo
    {
        public string NickName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public interface IIrcMessageSource
    {
        string Name { get; }
    }

    public class IrcServer : IIrcMessageSource
    {
        public string Name { get; internal set; }
    }

    public class IrcUser : IIrcMessageSource
    {
        public string NickName { get; internal set; }
        public string Name => NickName;
    }

    public class IrcChannelUser
    {
        public IrcUser User { get; internal set; }
    }

    public class IrcMessageEventArgs : EventArgs
    {
        public IIrcMessageSource Source { get; internal set; }
        public string Text { get; internal set; }
    }

    public class IrcChannelEventArgs : EventArgs
    {
        public IrcChannel Channel { get; internal set; }
    }

    public class IrcChannelUserEventArgs : EventArgs
    {
        public IrcChannelUser ChannelUser { get; internal set; }
    }

    public class IrcChannel
    {
        public string Name { get; internal set; }
        public event EventHandler<IrcChannelUserEventArgs> UserJoined;
        public event EventHandler<IrcChannelUserEventArgs> UserLeft;
        public event EventHandler<IrcMessageEventArgs> MessageReceived;
        public event EventHandler<IrcMessageEventArgs> NoticeReceived;

        internal void OnUser(bool joined, IrcUser user)
        {
            var args = new IrcChannelUserEventArgs { ChannelUser = new IrcChannelUser { User = user } };
            (joined ? UserJoined : UserLeft)?.Invoke(this, args);
        }

        internal void OnMessage(bool notice, IrcMessageEventArgs args)
        {
            (notice ? NoticeReceived : MessageReceived)?.Invoke(this, args);
        }
    }

    public class IrcChannelCollection : ReadOnlyCollection<IrcChannel>
    {
        private readonly IrcClient client;

        internal IrcChannelCollection(IrcClient client) : base(new List<IrcChannel>())
        {
            this.client = client;
        }

        internal IList<IrcChannel> List => Items;

        public void Join(string channelName)
        {
            client.SendRawMessage("JOIN " + channelName);
        }
    }

    public class IrcLocalUser
    {
        private readonly IrcClient client;

        internal IrcLocalUser(IrcClient client)
        {
            this.client = client;
        }

        public event EventHandler<IrcChannelEventArgs> JoinedChannel;
        public event EventHandler<IrcChannelEventArgs> LeftChannel;
        public event EventHandler<IrcMessageEventArgs> MessageReceived;
        public event EventHandler<IrcMessageEventArgs> NoticeReceived;

        public void SendMessage(string target, string text)
        {
            client.SendRawMessage("PRIVMSG " + target + " :" + text);
        }

        internal void OnChannel(bool joined, IrcChannel channel)
        {
            (joined ? JoinedChannel : LeftChannel)?.Invoke(this, new IrcChannelEventArgs { Channel = channel });
        }

        internal void OnMessage(bool notice, IrcMessageEventArgs args)
        {
            (notice ? NoticeReceived : MessageReceived)?.Invoke(this, args);
        }
    }

    /// <summary>
    /// 送信の間隔を空ける: maxBurst 通まではすぐ送り、その後は period ミリ秒に 1 通
    /// </summary>
    public class IrcStandardFloodPreventer
    {
        private readonly int maxBurst;
        private readonly long period;
        private readonly Queue<DateTime> sent = new Queue<DateTime>();

        public IrcStandardFloodPreventer(int maxBurst, long period)
        {
            this.maxBurst = maxBurst;
            this.period = period;
        }

        public long GetSendDelay()
        {
            var now = DateTime.UtcNow;
            while (sent.Count > 0 && (now - sent.Peek()).TotalMilliseconds >= period)
            {
                sent.Dequeue();
            }
            return sent.Count < maxBurst ? 0 : (long)Math.Ceiling(period - (now - sent.Peek()).TotalMilliseconds);
        }

        public void HandleMessageSent()
        {
            sent.Enqueue(DateTime.UtcNow);
        }
    }

    public class IrcClient : IDisposable
    {
        private TcpClient tcp;
        private StreamWriter writer;
        private readonly object sendLock = new object();
        private string nickName;

        public IrcClient()
        {
            LocalUser = new IrcLocalUser(this);
            Channels = new IrcChannelCollection(this);
        }

        public IrcStandardFloodPreventer FloodPreventer { get; set; }
        public IrcLocalUser LocalUser { get; }
        public IrcChannelCollection Channels { get; }

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler Registered;

        public void Connect(string hostName, int port, IrcUserRegistrationInfo info)
        {
            tcp = new TcpClient(hostName, port);
            var stream = tcp.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            nickName = info.NickName;
            new Thread(() => ReadLoop(reader)) { IsBackground = true }.Start();
            Connected?.Invoke(this, EventArgs.Empty);
            if (!string.IsNullOrEmpty(info.Password))
            {
                SendRawMessage("PASS " + info.Password);
            }
            SendRawMessage("NICK " + info.NickName);
            SendRawMessage("USER " + info.UserName + " 0 * :" + info.UserName);
        }

        /// <summary>
        /// The caller's thread sleeps under the send lock until the flood preventer allows the
        /// message, unlike IrcDotNet, which queues outgoing messages and writes them from its own
        /// send loop.
        /// </summary>
        public void SendRawMessage(string message)
        {
            lock (sendLock)
            {
                if (FloodPreventer != null)
                {
                    long delay;
                    while ((delay = FloodPreventer.GetSendDelay()) > 0)
                    {
                        Thread.Sleep((int)delay);
                    }
                    FloodPreventer.HandleMessageSent();
                }
                writer.WriteLine(message);
            }
        }

        public void Disconnect()
        {
            try
            {
                SendRawMessage("QUIT");
            }
            catch (Exception) { }
            tcp?.Close();
        }

        public void Dispose()
        {
            tcp?.Close();
        }

        private void ReadLoop(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Handle(line);
                }
            }
            catch (Exception) { }
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private void Handle(string line)
        {
            // [:prefix] command params [:trailing]
            string prefix = "";
            if (line.StartsWith(":"))
            {
                int sp = line.IndexOf(' ');
                prefix = line.Substring(1, sp - 1);
                line = line.Substring(sp + 1);
            }
            string trailing = null;
            int colon = line.IndexOf(" :");
            if (colon >= 0)
            {
                trailing = line.Substring(colon + 2);
                line = line.Substring(0, colon);
            }
            var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (trailing != null)
            {
                parts.Add(trailing);
            }
            string command = parts[0].ToUpperInvariant();
            // A new IrcUser is made for every incoming line, so the same nick gives a distinct
            // object each time, unlike IrcDotNet, which looks up one shared user object per
            // nickname.
            IIrcMessageSource source = prefix.Contains("!")
                ? (IIrcMessageSource)new IrcUser { NickName = prefix.Substring(0, prefix.IndexOf('!')) }
                : new IrcServer { Name = prefix };
            var user = source as IrcUser;
            bool self = user != null && string.Equals(user.NickName, nickName, StringComparison.OrdinalIgnoreCase);
            IrcChannel channel = parts.Count > 1 ? Channels.FirstOrDefault(c => string.Equals(c.Name, parts[1], StringComparison.OrdinalIgnoreCase)) : null;

            // Only PING, 001, JOIN, PART, PRIVMSG and NOTICE are acted on; every other command,
            // such as NICK, KICK or QUIT, is ignored here, while IrcDotNet processes those as
            // well.
            switch (command)
            {
                case "PING":
                    SendRawMessage("PONG :" + parts.Last());
                    break;
                case "001":
                    Registered?.Invoke(this, EventArgs.Empty);
                    break;
                case "JOIN":
                    if (self && channel == null)
                    {
                        channel = new IrcChannel { Name = parts[1] };
                        Channels.List.Add(channel);
                        LocalUser.OnChannel(true, channel);
                    }
                    else if (!self)
                    {
                        channel?.OnUser(true, user);
                    }
                    break;
                case "PART":
                    if (self && channel != null)
                    {
                        Channels.List.Remove(channel);
                        LocalUser.OnChannel(false, channel);
                    }
                    else if (!self)
                    {
                        channel?.OnUser(false, user);
                    }
                    break;
                case "PRIVMSG":
                case "NOTICE":
                    var args = new IrcMessageEventArgs { Source = source, Text = parts.Count > 2 ? parts[2] : "" };
                    bool notice = command == "NOTICE";
                    if (channel != null)
                    {
                        channel.OnMessage(notice, args);
                    }
                    else
                    {
                        LocalUser.OnMessage(notice, args);
                    }
                    break;
            }
        }
    }

    public class TwitchIrcClient : IrcClient
    {
    }
}
