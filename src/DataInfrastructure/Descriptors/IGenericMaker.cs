using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Makes strongly-typed delegates for generic type or method definitions closed over known types.
    /// </summary>
    /// <typeparam name="TDelegate">The type of the delegate made.</typeparam>
    public interface IGenericMaker<TDelegate>
    {
        /// <summary>Gets a value indicating whether made delegates are cached.</summary>
        bool IsCaching { get; }

        /// <summary>Gets the generic definitions to choose from.</summary>
        ReadOnlyCollection<MemberInfo> Candidates { get; }

        /// <summary>Stops caching made delegates.</summary>
        IGenericMaker<TDelegate> DisableCaching();

        /// <summary>Caches a specialization for the expected type arguments.</summary>
        IGenericMaker<TDelegate> Cache(TDelegate specialization, params Tuple<Type, Type>[] expectedTypeArguments);

        /// <summary>Makes the delegate for one known type argument.</summary>
        TDelegate Make(Type knownTypeArgument);

        /// <summary>Makes the delegate for two known type arguments.</summary>
        TDelegate Make(Type knownTypeArgument1, Type knownTypeArgument2);

        /// <summary>Makes the delegate for three known type arguments.</summary>
        TDelegate Make(Type knownTypeArgument1, Type knownTypeArgument2, Type knownTypeArgument3);

        /// <summary>Makes the delegate for the known type arguments.</summary>
        TDelegate Make(params Type[] knownTypeArguments);
    }
}
