/*
 * Sets up a socket client and a SignalR connection for call-center registrations, and publishes
 * notifications over that connection on a background task. Init reads the activation info and
 * creates both clients only when the product key is not blank and the registration type is
 * CALL_CENTER or CALL_CENTER_LOCAL. The SignalRManager property starts a new connect attempt
 * whenever the client is null or not connected, so any read can trigger a reconnect. The
 * signalRConnecting flag lets only one attempt run at a time. CanSendNotification records whether
 * the last attempt succeeded, and SendNotify checks it.
 */
using POPsServiceClient;
using System;
using System.Threading.Tasks;

namespace POPsAPI.Common
{
    internal class POPsManagementNotifyServer
    {
    }

    public class POPsManagmentServer
    {
        SignalRManager signalRClient;
        /// <summary>
        /// 0 while idle and 1 while a connect attempt is running; it is only read and written
        /// through Interlocked.
        /// </summary>
        private int signalRConnecting;
        public SocketManager socketClient;

        /// <summary>
        /// Set to true after Connect completes and to false when construction or Connect throws.
        /// </summary>
        public bool CanSendNotification;

        public SignalRManager SignalRManager
        {
            get
            {
                // InitallizeSignalR runs synchronously only up to its first await. The getter
                // therefore returns the newly built client before Connect has finished, or the
                // current value if another attempt already holds the flag.
                if (signalRClient == null || signalRClient.Connected == false)
                    InitallizeSignalR();

                return signalRClient;
            }
        }

        public async void InitAsync()
        {
            await Task.Run(() => Init());
        }

        public void Init()
        {
            var LocalInfo = POPsMiddleEast_Certify.Helper.ActiviationHelper.GetInfo();
            if (LocalInfo != null)
            {
                if (!string.IsNullOrWhiteSpace(LocalInfo.Product_Key))
                {
                    // Any other registration type leaves both clients unset.
                    if (LocalInfo.Type == POPsMiddleEast_Certify.Helper.RegType.CALL_CENTER ||
                        LocalInfo.Type == POPsMiddleEast_Certify.Helper.RegType.CALL_CENTER_LOCAL)
                    {
                        if (socketClient == null) InitallizeSocket();

                        if (signalRClient == null) InitallizeSignalR();
                    }
                }
            }
        }

        private void InitallizeSocket()
        {
            try
            {
                // If the constructor throws, socketClient stays null, and a later Init call tries
                // again.
                socketClient = new SocketManager(TimeSpan.FromSeconds(5f));
            }
            catch
            {
            }
        }

        private async void InitallizeSignalR()
        {
            // The flag is set to 1 only if it was 0, so a concurrent caller sees 1 and returns
            // without connecting.
            if (System.Threading.Interlocked.CompareExchange(ref signalRConnecting, 1, 0) != 0)
                return;
            try
            {
                var LocalInfo = POPsMiddleEast_Certify.Helper.ActiviationHelper.GetInfo();
                var EP = POPsMiddleEast_Certify.Helper.REST_Helper.GetSignalREndPoint();
                signalRClient = new POPsServiceClient.SignalRManager(EP, LocalInfo.Product_Key + "_popsclient", 30);
                await Initializer.PopsManagementServer.signalRClient.Connect();
                CanSendNotification = true;
            }
            catch
            {
                // Clearing the client makes the next SignalRManager read start a fresh attempt.
                signalRClient = null;
                CanSendNotification = false;
            }
            finally
            {
                // The flag is reset in every outcome, so later reads can retry.
                System.Threading.Interlocked.Exchange(ref signalRConnecting, 0);
            }
        }

        public void SendNotify(POPsManagemntNotificationType notifyType, object parameters)
        {
            // Runs as fire-and-forget: the caller does not wait, and publish errors are swallowed.
            Task.Run(async () =>
            {
                if (SignalRManager != null)
                {
                    if (CanSendNotification)
                    {
                        try
                        {
                            // The command name is "notify_" plus the enum member's name. The
                            // payload is a one-element array holding parameters, sent with this
                            // installation's product key.
                            await Initializer.PopsManagementServer.SignalRManager?.PublishNotification(new POPsServiceClient.Models.Request("notify_" + notifyType.ToString(), new object[] { parameters }, POPsMiddleEast_Certify.Helper.ActiviationHelper.GetInfo().Product_Key));
                        }
                        catch
                        {

                        }
                    }
                }
            });
        }
    }
}
