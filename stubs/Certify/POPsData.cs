// Stands in for POPsAuthService.Models.POPsData, the licence server's answer for a product key.
namespace POPsAuthService.Models
{
    public class POPsData
    {
        public string deviceNumber { get; set; }
    }
}
