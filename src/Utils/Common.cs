/*
 * Chooses FrmDialog's buttons: One gives OK alone, Two gives Yes and No.
 */
namespace ZenneVio.KidCool.Utils.Common
{
    public enum MyDialogType
    {
        One,
        Two
    }
}
