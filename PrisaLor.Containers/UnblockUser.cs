/*
 * Carries the user name, PUK and new PIN as bytes, and the device path needed to unblock a user.
 */
namespace PrisaLor.Containers;

public class UnblockUser
{
    public string UserName { get; set; }
    public byte[] Puk { get; set; }
    public byte[] NewPin { get; set; }
    public string DevicePath { get; set; }
}
