// Stand-in for the Measurement Studio license keys. The real CryptoFactory holds the symmetric keys that
// license files, registry licenses and the license cache are encrypted with; they are National Instruments'
// and not part of this project. This stand-in holds no key: asking for one refuses, so every license that
// must be decrypted (or encrypted) is refused.
using System.Security.Cryptography;

namespace NationalInstruments.Internal
{
    internal static class CryptoFactory
    {
        /// <summary>The license key algorithm; refuses with <see cref="CryptographicException"/>: no key is available.</summary>
        public static SymmetricAlgorithm Default => throw Refused();

        /// <summary>The older license key algorithm; refuses with <see cref="CryptographicException"/>: no key is available.</summary>
        public static SymmetricAlgorithm Fallback => throw Refused();

        private static CryptographicException Refused() =>
            new CryptographicException("The Measurement Studio license keys are not available.");
    }
}
