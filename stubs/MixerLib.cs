// Stand-in for MixerLib (not served, and Mixer itself has closed): a chat client with only the
// members TwiChaDash calls. It speaks a small HTTP protocol of its own to stubs/standin.py:
//   GET  {base}chat/{id}/auth                  (Authorization: Bearer token) 200 or 401
//   GET  {base}chat/{id}/messages?since=N      [{"user_name":..,"message":..}, ...]
//   POST {base}chat/{id}/messages              {"message": text}
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MixerLib.Events;
using Newtonsoft.Json.Linq;

namespace MixerLib.Events
{
    public class ChatMessageEventArgs : EventArgs
    {
        public string UserName { get; set; }
        public string Message { get; set; }
    }
}

namespace MixerLib
{
    public class Channel
    {
        public int Id { get; set; }
    }

    public interface IMixerClient : IDisposable
    {
        event EventHandler<ChatMessageEventArgs> ChatMessage;
        Task<bool> InitAsync(Channel channel, string token);
        void Connect();
        void SendMessage(string message);
        Task SendMessageAsync(string message);
        Task DisconnectAsync();
    }

    public class MixerClient : IMixerClient
    {
        private readonly HttpClient http = new HttpClient();
        private readonly string baseUri;
        private string chatUri;
        private CancellationTokenSource polling;

        public MixerClient(string baseUri)
        {
            this.baseUri = baseUri;
        }

        public event EventHandler<ChatMessageEventArgs> ChatMessage;

        public async Task<bool> InitAsync(Channel channel, string token)
        {
            chatUri = baseUri + "chat/" + channel.Id + "/";
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token ?? "");
            using (var response = await http.GetAsync(chatUri + "auth"))
            {
                return response.IsSuccessStatusCode;
            }
        }

        public void Connect()
        {
            polling = new CancellationTokenSource();
            var token = polling.Token;
            // 接続前のメッセージは渡さない
            long since = JArray.Parse(http.GetStringAsync(chatUri + "messages?since=0").Result).Count;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        var items = JArray.Parse(await http.GetStringAsync(chatUri + "messages?since=" + since));
                        foreach (var item in items)
                        {
                            since++;
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }
                            ChatMessage?.Invoke(this, new ChatMessageEventArgs { UserName = (string)item["user_name"], Message = (string)item["message"] });
                        }
                    }
                    catch (Exception) { }
                    await Task.Delay(300);
                }
            });
        }

        public void SendMessage(string message)
        {
            SendMessageAsync(message).Wait();
        }

        public async Task SendMessageAsync(string message)
        {
            var body = new JObject { ["message"] = message }.ToString();
            using (var response = await http.PostAsync(chatUri + "messages", new StringContent(body, Encoding.UTF8, "application/json")))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public Task DisconnectAsync()
        {
            polling?.Cancel();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            polling?.Cancel();
            http.Dispose();
        }
    }
}
