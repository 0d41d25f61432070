/*
 * Declares a public ImportContainer class that has no members.
 */
using IxnoNo;

namespace PrisaLor.Containers
{
    public class ImportContainer
    {
    }
}
