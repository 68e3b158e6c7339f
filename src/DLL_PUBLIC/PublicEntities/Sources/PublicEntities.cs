using System.Data.Models.Menu_Models;
using System.Data.Models.PAYMENT;
using System.Data.Models.Orders;
using ZENMETOR.Util;
using POPsAPI.Helper;
using POPs_API.DAO;
using POPsAPI.PlaceOrderNumber;
using POPs_API.ModelPrint;
using System.Data.Models.MAPPING;
using POPs_API.export;
using POPs_API.import;
using POPsServiceData;
using System.Models.Unit;
using POPs_API.Tables_Halls;
using POPsAPI.Common;
using POPsServiceData.Items;
using POPs_API.ORDERS;
using POPsAPI.Receipt;
using RichTextXP;

namespace POPsPublicEntities {
}
