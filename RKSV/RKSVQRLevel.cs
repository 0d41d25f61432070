/*
 * Defines QR error correction levels L, M, Q and H as 0 to 3, plus the EKindOfBon kinds.
 */
namespace RKSV
{
    public enum QRLevel
    {
        QR_ECLEVEL_L = 0,
        QR_ECLEVEL_M = 1,
        QR_ECLEVEL_Q = 2,
        QR_ECLEVEL_H = 3
    }

    public enum EKindOfBon
    {
        START,
        TRAINING,
        NUL,
        STANDARD,
        STORNO
    }
}
