namespace QUALARA.IO.Protocols.OPI.Commands
{
    /// <summary>
    /// Gemeinsamer Typ aller OPI-Nachrichten (Anfragen, Antworten, freie Benutzerkommandos).
    /// </summary>
    public interface IOPICommand
    {
    }
}
