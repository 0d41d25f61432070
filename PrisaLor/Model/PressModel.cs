/*
 * Declares PressModel as an internal class with no members.
 */
namespace PrisaLor.Model
{
    class PressModel
    {
    }
}
