// Stands in for POPsServiceClient.Models (messages exchanged through the POPs management cloud's SignalR hub).
namespace POPsServiceClient.Models
{
    public class Request
    {
        public string CommandName { get; set; }
        public object[] CommandData { get; set; }
        public string SourceAddress { get; set; }

        public Request()
        {
        }

        public Request(string commandName, object[] commandData, string sourceAddress)
        {
            CommandName = commandName;
            CommandData = commandData;
            SourceAddress = sourceAddress;
        }
    }

    public class Response
    {
        public bool CommandProcessError { get; set; }
        public object CommandResult { get; set; }
    }
}
