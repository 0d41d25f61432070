/*
 * Declares an empty class with no members.
 */
namespace LorsaLio.Module
{
    public class BarcodeModule
    {
    }
}
