/*
 * Names date text layouts and whether a timer fires once or repeatedly.
 */
namespace Net.Core.Time
{
    public enum FormatDateType
    {
        DD_MM_YYYY = 0,
        YYYY_MM_DD = 1,
        YYYY_MM_DD_HH_mm_ss = 2,
        YYYY_MM_DD_HH_mm_ss_fff = 3
    }

    public enum TimerMode
    {
        OneShot = 0,
        Periodic = 1
    }
}
