using System.Threading.Tasks;
using FluentFTP;

namespace GarnoFen.Utility.Ftp
{
    public static class FtpUpload
    {
        public static async Task<bool> UploadFileAsync(string filePath, string address, string user, string pass)
        {
            FtpClient client = new FtpClient(address);

            client.Credentials = new System.Net.NetworkCredential(user, pass);

            await client.ConnectAsync();
            return await client.UploadFileAsync(filePath, "/" + System.IO.Path.GetFileName(filePath), FtpExists.Overwrite, false, FtpVerify.None);
        }
    }
}
