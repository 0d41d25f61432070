/*
 * Holds one settable backup path string and nothing else.
 */
namespace PrisaLor.Containers;

public class BackupPathContainer
{
    public string BackupPath { get; set; }
}
