using System;

namespace NationalInstruments.Internal;

class MStudioAssemblyInfo
{
    internal static readonly DateTime StartDate = new(1900, 1, 1);
    internal static readonly DateTime ExpireDate = new(1900, 1, 1);
    public const string Version = "15.0.40.49154";
    public const int MajorVersion = 15;
    public const int MinorVersion = 0;
    public const int MaintVersion = 0;
    internal const string MSFamilyID = "MStudio_ADE_150000";

    public static bool IsBetaExpired()
    {
        var now = DateTime.Now;
        return now >= ExpireDate || now < StartDate;
    }
}
