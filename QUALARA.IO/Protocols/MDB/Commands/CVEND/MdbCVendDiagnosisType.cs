/*
 * Diagnosis kinds numbered implicitly from zero, whereas the ZVT enum of the same name starts at
 * one.
 */
namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public enum DiagnosisType
    {
        NetDiagnosis,
        ExtDiagnosis,
        ConfigDiagnosis,
        EMVDiagnosis,
        Initialization
    }
}
