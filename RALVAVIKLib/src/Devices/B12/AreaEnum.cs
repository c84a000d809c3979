/*
 * Lists five areas, R, Q, D, M and W, numbered 0 to 4.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum AreaEnum
    {
        R_area,
        Q_area,
        D_area,
        M_area,
        W_area
    }
}
