/*
 * Plain data holder that ties a register id to a device's serial number bytes, its path and a
 * time-admin auth string.
 */
namespace PrisaLor.Containers;

public class ErsToKey
{
    public string RegisterId { get; set; }
    public byte[] SerialNumber { get; set; }
    public string DevicePath { get; set; }
    public string TimeAdminAuth { get; set; }
}
