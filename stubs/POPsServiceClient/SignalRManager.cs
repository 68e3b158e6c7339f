// Stands in for POPsServiceClient (client of the POPs management cloud, a SignalR hub that relays commands
// between machines). The hub is in process: a branch program or a test registers the handler that answers for
// its user (product key); requests and answers cross it as JSON, as on the wire. Published notifications are kept.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using POPsServiceClient.Models;

namespace POPsServiceClient
{
    public interface ICommandReceiver
    {
        T GetOptionalCommandData<T>(object[] commandData, int index, bool useJsonDeseriallizer = false);
    }

    public class SocketManager
    {
        public SocketManager(TimeSpan timeout)
        {
        }
    }

    public class SignalRManager
    {
        static readonly ConcurrentDictionary<string, Func<Request, object>> handlers = new ConcurrentDictionary<string, Func<Request, object>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Request> notifications = new List<Request>();

        // 지점 프로그램(또는 테스트)이 자기 사용자(제품 키)로 허브에 접속해 명령에 답한다
        public static void RegisterHandler(string user, Func<Request, object> handler)
        {
            handlers[user] = handler;
        }

        public static Request[] PublishedNotifications
        {
            get { lock (notifications) return notifications.ToArray(); }
        }

        readonly string endPoint;
        readonly int timeoutSeconds;

        public bool Connected { get; private set; }

        public SignalRManager(string endPoint, string userName, int timeoutSeconds)
        {
            this.endPoint = endPoint;
            this.timeoutSeconds = timeoutSeconds;
        }

        public Task Connect()
        {
            Uri uri;
            if (!Uri.TryCreate(endPoint, UriKind.Absolute, out uri))
                throw new InvalidOperationException("SignalR end point is not a valid address: " + endPoint);
            Connected = true;
            return Task.FromResult(true);
        }

        public Task<bool> IsUserConnected(string user)
        {
            EnsureConnected();
            return Task.FromResult(user != null && handlers.ContainsKey(user));
        }

        // 응답이 없으면 제한 시간 후 TimeoutException, 처리 중 예외는 CommandProcessError
        public async Task<Response> SendAndWaitForResponse(string user, Request request, int? timeout = null)
        {
            EnsureConnected();
            TimeSpan wait = TimeSpan.FromSeconds(timeout ?? timeoutSeconds);
            Request received = Wire<Request>(request);
            Func<Request, object> handler;
            if (user == null || !handlers.TryGetValue(user, out handler))
            {
                await Task.Delay(wait).ConfigureAwait(false);
                throw new TimeoutException("No response from " + user);
            }
            Task<Response> answer = Task.Run(() =>
            {
                try
                {
                    return new Response { CommandResult = Wire<object>(handler(received)) };
                }
                catch (Exception ex)
                {
                    return new Response { CommandProcessError = true, CommandResult = ex.Message };
                }
            });
            if (await Task.WhenAny(answer, Task.Delay(wait)).ConfigureAwait(false) != answer)
                throw new TimeoutException("No response from " + user);
            return answer.Result;
        }

        public Task PublishNotification(Request request)
        {
            EnsureConnected();
            Request received = Wire<Request>(request);
            lock (notifications) notifications.Add(received);
            return Task.FromResult(true);
        }

        void EnsureConnected()
        {
            if (!Connected) throw new InvalidOperationException("Not connected to " + endPoint);
        }

        static T Wire<T>(object value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
    }
}
