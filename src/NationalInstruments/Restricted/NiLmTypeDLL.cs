using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// The types that the NI License Manager client library (<see cref="NiLmClientDLL"/>) takes.
    /// </summary>
    [CLSCompliant(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class NiLmTypeDLL
    {
        /// <summary>What an activation request activates.</summary>
        public enum ActivationType
        {
            /// <summary>A product family license.</summary>
            Family,
        }

        /// <summary>The language of the License Manager's dialogs and messages.</summary>
        public enum Locale
        {
        }
    }
}
