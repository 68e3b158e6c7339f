/*
 * Branch-side handler for commands sent by ORD_SENDER: Receive picks an action by command name and
 * returns the reply value, and unknown names throw NotSupportedException. GetOptionalCommandData
 * reads the positional arguments. A missing index, a null entry or a failed conversion gives
 * default(T) instead of an exception.
 */
using Models;
using Models.Enum;
using Newtonsoft.Json;
using POPsAPI.Exceptions;
using POPsAPI.Helper;
using POPsAPI.Repositories;
using POPsAPI.Repositories.Bundle;
using POPsServiceClient;
using POPsServiceClient.Models;
using System;
using System.Collections.Generic;

namespace POPsAPI.Common
{
    public class CommandsReceiver : ICommandReceiver
    {
        // 콜센터 (ORD_SENDER) 가 클라우드를 통해 보낸 명령에 지점의 코드로 답한다
        public object Receive(Request request)
        {
            switch (request.CommandName)
            {
                case "get_version":
                    // ORD_SENDER parses this reply as an int and compares it with MIN_VERSION.
                    return Util.GetPOPsVersion();
                case "get_order_status":
                    // Argument 0 is the JSON list of (sale date, check number) pairs.
                    return CommandReceiverUtil.GetOrderStatus(GetOptionalCommandData<List<KeyValuePair<string, string>>>(request.CommandData, 0, true));
                case "place_order":
                    try
                    {
                        // The indices follow SendToBranch's layout: 0 order, 2 bundle (a new one
                        // when null), 1 source type, 5 the caller's local id, 3 and 4 the remote
                        // sale date and check number.
                        OrderID id = OrderRepository.InsertOrder(GetOptionalCommandData<Order>(request.CommandData, 0, true),
                            GetOptionalCommandData<InsertOrderBundle>(request.CommandData, 2, true) ?? new InsertOrderBundle(),
                            GetOptionalCommandData<SourceTypeEnum>(request.CommandData, 1), GetOptionalCommandData<string>(request.CommandData, 5),
                            GetOptionalCommandData<string>(request.CommandData, 3), GetOptionalCommandData<string>(request.CommandData, 4));
                        return id.SaleDate + id.CheckNo;
                    }
                    catch (ItemDoesNotExistsException)
                    {
                        // ORD_SENDER maps "-1" to NoItemError. Any other exception from
                        // InsertOrder propagates to the caller.
                        return "-1";
                    }
            }
            throw new NotSupportedException(request.CommandName);
        }

        public T GetOptionalCommandData<T>(object[] commandData, int index, bool useJsonDeseriallizer = false) 
        {
            try
            {
                // Every failure path returns default(T), so a missing argument and a bad one look
                // the same to the caller.
                if (commandData.Length > index)
                {
                    var t = typeof(T);
                    // For example, int? becomes int, so Enum.Parse and ChangeType target the
                    // underlying type.
                    if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                        t = Nullable.GetUnderlyingType(t);

                    if (commandData[index] == null)
                    {
                        return default(T);
                    }
                    else
                    {
                        // With JSON enabled, the entry's ToString text is deserialized. Otherwise
                        // enums go through Enum.Parse, which accepts both member names and numeric
                        // strings, and other types go through Convert.ChangeType.
                        var typeResult = useJsonDeseriallizer
                            ? JsonConvert.DeserializeObject<T>(commandData[index].ToString())
                            : t.IsEnum
                                ? (T)Enum.Parse(t, commandData[index].ToString())
                                : (T)Convert.ChangeType(commandData[index], t);
                        return typeResult;
                    }
                }
                else
                {
                    return default(T);
                }
            }
            catch
            {
                return default(T);
            }
        }
    }
}
