using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// The results that the NI License Manager client library (<see cref="NiLmClientDLL"/>) returns.
    /// </summary>
    [CLSCompliant(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class NiLmResultDLL
    {
        /// <summary>The status of a license checkout.</summary>
        public enum Status
        {
            /// <summary>A full license was checked out.</summary>
            Success,
            /// <summary>No license was checked out.</summary>
            Failure,
            /// <summary>An evaluation (demo) license was checked out.</summary>
            DemoSuccess,
            /// <summary>A full-featured evaluation license was checked out.</summary>
            FullDemoSuccess,
            /// <summary>Neither a license server nor a license file was found.</summary>
            FailNoServerOrFile,
        }

        /// <summary>The action the License Manager suggests after a checkout.</summary>
        public enum Action
        {
        }
    }
}
