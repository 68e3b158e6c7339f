/*
 * Call-center side of order exchange with branches: each public method looks up the branch's
 * product key, sends a named command to that key over the shared SignalR client, and converts the
 * reply into an enum or result list. The commands "place_order", "get_version" and
 * "get_order_status" are the ones handled by CommandsReceiver.Receive on the branch. Connection
 * loss, timeouts and reply errors inside the calls become enum values or null instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Models;
using ZENMETOR.Util;
using POPsServiceClient.Models;
using Newtonsoft.Json;

namespace POPsAPI.Common
{
    public class ORD_SENDER
    {
        public enum SendOrderEnum
        {
            NoItemError = 0, Success = 1, Unknown = 2, NonConnected = 3
        }

        public enum ConnectionEnum
        {
            Connected = 0, NonConnected = 1, VersionOld = 2
        }

        public enum StatusEnum
        {
            Pending = 0, InProcess = 1, Rejected = 2, Departured = 3, Complated = 4, NotFound = 5, Arival = 6
        }

        public enum MappingEnum
        {
            NoAction = 0, ToBeSend = 1, Sent = 2, DontSend = 3, Error = 4
        }

        /// <summary>
        /// A branch whose reported version, parsed as an int, is below this value gets VersionOld.
        /// For example, "411068" gives VersionOld and "411069" gives Connected.
        /// </summary>
        public const int MIN_VERSION = 411069;

        /// <summary>
        /// On Success, the string is the branch's reply, which CommandsReceiver builds from the new
        /// order's SaleDate followed by CheckNo. Unknown returns "" when the branch reports a
        /// processing error and null when any other exception is caught.
        /// </summary>
        public static async Task<Tuple<SendOrderEnum, string>> SendToBranch(string branchCode, Order order, OrderID localID, OrderID remoteID, int? timeout = null)
        {
            try
            {
                var productKey = GetProductKeyByBranch(branchCode);

                // The positions matter because the receiver reads arguments by index. 0 is the
                // order, 1 is the source type, 2 is null so the receiver uses a new
                // InsertOrderBundle, 3 and 4 are the remote sale date and check number (null when
                // remoteID is null), and 5 is the local SaleDate+CheckNo string.
                var response = await Initializer.PopsManagementServer.SignalRManager.SendAndWaitForResponse(productKey, new Request()
                {
                    CommandName = "place_order",
                    CommandData = new object[] { order, Models.Enum.SourceTypeEnum.Order, null, remoteID?.SaleDate, remoteID?.CheckNo, localID.SaleDate + localID.CheckNo },
                    SourceAddress = "Call Center"
                }, timeout);
                if (response.CommandProcessError)
                {
                    return new Tuple<SendOrderEnum, string>(SendOrderEnum.Unknown, "");
                }
                else if (response.CommandResult?.ToString() == "-1") return new Tuple<SendOrderEnum, string>(SendOrderEnum.NoItemError, "-1");
                else return new Tuple<SendOrderEnum, string>(SendOrderEnum.Success, response.CommandResult.ToString());
            }
            catch (OperationCanceledException)
            {
                // Cancellation and timeout both count as the branch being unreachable.
                return new Tuple<SendOrderEnum, string>(SendOrderEnum.NonConnected, "");
            }
            catch (TimeoutException)
            {
                return new Tuple<SendOrderEnum, string>(SendOrderEnum.NonConnected, "");
            }
            catch (Exception)
            {
                return new Tuple<SendOrderEnum, string>(SendOrderEnum.Unknown, null);
            }
        }

        public static Task<ConnectionEnum> CheckBranchByBranchCode(string branchCode, int timeout = 10)
        {
            // The product key lookup runs before CheckBranchByProductKey's try block, so database
            // exceptions reach the caller.
            return CheckBranchByProductKey(GetProductKeyByBranch(branchCode), timeout);
        }

        public static async Task<ConnectionEnum> CheckBranchByProductKey(string productKey, int timeout = 10)
        {
            try
            {
                // get_version is sent only after the hub reports the branch as connected.
                // Otherwise the result is NonConnected without a request.
                if (await Initializer.PopsManagementServer.SignalRManager.IsUserConnected(productKey))
                {
                    var remoteVersion = await Initializer.PopsManagementServer.SignalRManager.SendAndWaitForResponse(productKey, new Request()
                    {
                        CommandName = "get_version",
                        SourceAddress = "Call Center"
                    }, timeout);

                    // A processing error, an unparsable version or a null result all end in the
                    // catch block, so they are reported as NonConnected.
                    if (remoteVersion.CommandProcessError)
                    {
                        throw new Exception();
                    }
                    else if (int.Parse(remoteVersion.CommandResult.ToString()) < MIN_VERSION)
                    {
                        return ConnectionEnum.VersionOld;
                    }

                    return ConnectionEnum.Connected;
                }
                else return ConnectionEnum.NonConnected;
            }
            catch
            {
                return ConnectionEnum.NonConnected;
            }
        }

        /// <summary>
        /// The group key is the branch code and its items are the orders to query. Returns null
        /// when the client is not connected, the branch is offline, the reply is an error or empty,
        /// or anything throws. No timeout argument is passed here.
        /// </summary>
        public static async Task<List<KeyValuePair<StatusEnum?, string>>> GetOrdersStatusByBranch(IGrouping<string, StatusOrder> branch)
        {
            try
            {
                if (Initializer.PopsManagementServer.SignalRManager.Connected)
                {

                    List<KeyValuePair<StatusEnum?, string>> results = new List<KeyValuePair<StatusEnum?, string>>();

                    string productKey = GetProductKeyByBranch(branch.Key);

                    if (!await Initializer.PopsManagementServer.SignalRManager.IsUserConnected(productKey)) return null;

                    // Each order is identified by the sale date and check number that the branch
                    // assigned to it.
                    var orders = new List<KeyValuePair<string, string>>();
                    foreach (var item in branch)
                        orders.Add(new KeyValuePair<string, string>(item.RemoteSaleDate, item.RemoteCheckNo));

                    var Remote_Results = await Initializer.PopsManagementServer.SignalRManager.SendAndWaitForResponse(productKey, new Request()
                    {
                        CommandName = "get_order_status",
                        CommandData = new object[] { orders },
                        SourceAddress = "Call Center"
                    });

                    if (!Remote_Results.CommandProcessError && Remote_Results.CommandResult != null)
                    {
                        // The reply is expected to be a JSON array of status/string pairs. A
                        // deserialization failure falls into the catch block and yields null.
                        results.AddRange(JsonConvert.DeserializeObject<List<KeyValuePair<StatusEnum?, string>>>(Remote_Results.CommandResult.ToString()));
                    }

                    if (results.Count > 0) return results;
                    else return null;
                }
            }
            catch
            { }
            return null;
        }

        private static string GetProductKeyByBranch(string branchCode)
        {
            // Single quotes in the code are doubled and null becomes an empty string before it is
            // placed in the SQL literal. The method returns the branch's PRODUCT_KEY column.
            return clsDBProcess.DBSelect("SELECT PRODUCT_KEY FROM BRANCHES WHERE BRANCH_CODE = '" + (branchCode ?? "").Replace("'", "''") + "'", true);
        }
    }

}
