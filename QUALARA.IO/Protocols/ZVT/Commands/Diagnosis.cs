/*
 * Diagnosis kinds explicitly numbered one to four, so the default value zero names no member.
 */
namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public enum DiagnosisType
    {
        NetDiagnosis = 1,
        ExtDiagnosis = 2,
        ConfigDiagnosis = 3,
        EMVDiagnosis = 4
    }
}
