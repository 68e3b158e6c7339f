/*
 * Carries a POS identifier and order flags; kitchen and order printing default to on unless a
 * caller clears them.
 */
namespace POPsAPI.Repositories.Bundle
{
    public class InsertOrderBundle
    {
        public string PosID { get; set; }

        public bool PrintKitchen { get; set; } = true;

        public bool PrintOrder { get; set; } = true;

        public bool ReOrder { get; set; }

        public bool ForceRePrintWholeOrderInKitchen { get; set; }
    }
}
