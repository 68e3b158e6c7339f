
/*
 * Alignment options and sheet kinds shared by receipt printing code.
 */
namespace POPsAPI.Helper {
    public enum Alignment {
        Left, Middle, Right
    }

    public enum SheetType {
        Receipt, Kitchen
    }
}
