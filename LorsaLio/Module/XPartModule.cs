/*
 * Returns the X pull receipt bytes for a user from TemplateParser.PrintUserPull and turns any
 * exception, including one from a null user, into a null result.
 */
using System;
using System.Threading.Tasks;
using LorsaLio.Print;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class XPartModule
    {
        public static async Task<byte[]> PrintXPullReceipt(User activeUser)
        {
            try
            {
                return await TemplateParser.PrintUserPull(activeUser.Id);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
