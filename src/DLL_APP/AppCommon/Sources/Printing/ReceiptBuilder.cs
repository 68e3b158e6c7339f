using System.Collections.Data;
using System.Collections.Helpers;
using System.Collections.Models;
using Models;
using System.Windows.Forms;
using PrintXP.POSPrinter;
using POPs_API.DAO;
using POPs_API.Tables_Halls;
using POPsAPI.Common;
using RichTextXP;

namespace POPsAPI.Helper {
    public enum Alignment {
        Left, Middle, Right
    }

    public enum SheetType {
        Receipt, Kitchen
    }
}
