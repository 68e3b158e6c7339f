using Newtonsoft.Json;
using POPsServiceClient;
using System;

namespace POPsAPI.Common
{
    public class CommandsReceiver : ICommandReceiver
    {
        public T GetOptionalCommandData<T>(object[] commandData, int index, bool useJsonDeseriallizer = false) 
        {
            try
            {
                if (commandData.Length > index)
                {
                    var t = typeof(T);
                    if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                        t = Nullable.GetUnderlyingType(t);

                    if (commandData[index] == null)
                    {
                        return default(T);
                    }
                    else
                    {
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
