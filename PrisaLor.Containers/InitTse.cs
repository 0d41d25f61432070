/*
 * Carries TSE initialization input. The PIN and PUK byte arrays start as empty arrays rather than
 * null, while the device path and client id stay null until set.
 */
namespace PrisaLor.Containers;

public class InitTse
{
    public byte[] AdminPin { get; set; } = new byte[0];
    public byte[] AdminPuk { get; set; } = new byte[0];
    public byte[] TimeAdminPin { get; set; } = new byte[0];
    public byte[] TimeAdminPuk { get; set; } = new byte[0];
    public string DevicePath { get; set; }
    public long Date { get; set; }
    public string ClientId { get; set; }
    public bool SwissbitTse { get; set; }
}
