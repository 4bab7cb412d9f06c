using System;
using System.Collections.Generic;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    public static partial class DataTypeDescriptors
    {
        private sealed partial class ConversionSearch
        {
            // Starts a search from dataType toward resultType (forward) or from resultType back toward dataType,
            // with no conversion found yet.
            public ConversionSearch(Type dataType, Type resultType, bool forward)
                : this(null, new IList<Type>[] { new[] { dataType, resultType } }, 0, forward)
            {
            }
        }
    }
}
