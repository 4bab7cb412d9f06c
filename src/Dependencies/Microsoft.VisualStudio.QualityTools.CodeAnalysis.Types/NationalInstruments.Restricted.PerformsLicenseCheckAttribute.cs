using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Dummy attribute for compatibility with Microsoft.VisualStudio.QualityTools.CodeAnalysis.Types assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class PerformsLicenseCheckAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PerformsLicenseCheckAttribute"/> class.
        /// </summary>
        public PerformsLicenseCheckAttribute()
        {
        }
    }
}
