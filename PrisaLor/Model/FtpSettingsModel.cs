/*
 * Holds FTP address, port, directory, user and password.
 */
using System;

namespace PrisaLor.Model;

public class FtpSettingsModel
{
    /// <summary>
    /// Every property is private, so only code inside this class can read or set it.
    /// </summary>
    private String FtpAdress
    {
        get;
        set;
    }

    private Int32 FtpPort
    {
        get;
        set;
    }

    private String FtpDirecotry
    {
        get;
        set;
    }

    private String FtpUser
    {
        get;
        set;
    }

    private String FtpPassword
    {
        get;
        set;
    }
}
