using System;
namespace NationalInstruments
{
    /// <summary>
    /// Provides utility functions for working with DigitalState.
    /// </summary>
    public sealed class DigitalStateUtility
    {
        /// <summary>
        /// The class has only static members, so it cannot be instantiated.
        /// </summary>
        private DigitalStateUtility()
        {
        }

        /// <summary>
        /// Indicates if for a certain digital state, the second state takes precedence.
        /// </summary>
        /// <param name="state1">Indicates the first DigitalState.</param>
        /// <param name="state2">Indicates the second DigitalState.</param>
        /// <returns>Returns whether state2 takes precedence over state1.</returns>
        public static bool Test(DigitalState state1, DigitalState state2)
        {
            // Both states are validated before the byte casts below, because those casts index the
            // 8 by 8 table and an undefined value must not reach the lookup.
            if (!Enum.IsDefined(typeof(DigitalState), state1))
                throw NationalInstruments.Restricted.ExceptionBuilderBase.InvalidEnumArgument("state1", (byte)state1, typeof(DigitalState));
            if (!Enum.IsDefined(typeof(DigitalState), state2))
                throw NationalInstruments.Restricted.ExceptionBuilderBase.InvalidEnumArgument("state2", (byte)state2, typeof(DigitalState));

            // The row is state1 and the column is state2, and a true entry means state2 does not
            // take precedence. The diagonal is all true, so Test(s, s) is false for every state.
            // Row 5 and column 5 are all true, so a state whose byte value is 5 never gives true
            // on either side.
            return !s_driveStateOverridesState[(byte)state1, (byte)state2];
        }

        /// <summary>
        /// Returns a character representation of a DigitalState value.
        /// </summary>
        /// <param name="state">Indicates a DigitalState value to convert.</param>
        /// <returns>Returns a char representation of the DigitalState value.</returns>
        public static char ToChar(DigitalState state)
        {
            char charState;
            // This uses the same mapping as TryGetChar and only adds the exception for unmapped
            // values.
            if (!TryGetChar(state, out charState))
                throw NationalInstruments.Restricted.ExceptionBuilderBase.InvalidEnumArgument("state", (byte)state, typeof(DigitalState));
            return charState;
        }

        /// <summary>
        /// Returns a character representation of a DigitalState value.
        /// </summary>
        /// <param name="state">Indicates a DigitalState value to convert.</param>
        /// <param name="charState">Output parameter that indicates the DigitalState converted to a char.</param>
        /// <returns>Returns whether state is a valid digital state.</returns>
        public static bool TryGetChar(DigitalState state, out char charState)
        {
            switch (state)
            {
                case DigitalState.ForceDown:
                    charState = '0';
                    return true;
                case DigitalState.ForceUp:
                    charState = '1';
                    return true;
                case DigitalState.ForceOff:
                    charState = 'Z';
                    return true;
                case DigitalState.CompareLow:
                    charState = 'L';
                    return true;
                case DigitalState.CompareHigh:
                    charState = 'H';
                    return true;
                case DigitalState.CompareUnknown:
                    charState = 'X';
                    return true;
                case DigitalState.CompareOff:
                    charState = 'T';
                    return true;
                case DigitalState.CompareValid:
                    charState = 'V';
                    return true;
            }
            // '?' is not accepted by TryGetState, so a failed conversion cannot parse back into a
            // state.
            charState = '?';
            return false;
        }

        /// <summary>
        /// Returns a DigitalState value based on a character representation of the state.
        /// </summary>
        /// <param name="input">Indicates the input from which to parse the DigitalState.</param>
        /// <param name="state">Returns the DigitalState that is represented by the input char.</param>
        /// <returns>Returns whether the input was recognized as a valid digital state.</returns>
        public static bool TryGetState(char input, out DigitalState state)
        {
            // Lower-case letters are accepted, but TryGetChar always produces upper case, so a
            // round trip normalises case.
            switch (input)
            {
                case '0':
                    {
                        state = DigitalState.ForceDown;
                        return true;
                    }
                case '1':
                    {
                        state = DigitalState.ForceUp;
                        return true;
                    }
                case 'z':
                case 'Z':
                    {
                        state = DigitalState.ForceOff;
                        return true;
                    }
                case 'l':
                case 'L':
                    {
                        state = DigitalState.CompareLow;
                        return true;
                    }
                case 'h':
                case 'H':
                    {
                        state = DigitalState.CompareHigh;
                        return true;
                    }
                case 'x':
                case 'X':
                    {
                        state = DigitalState.CompareUnknown;
                        return true;
                    }
                case 't':
                case 'T':
                    {
                        state = DigitalState.CompareOff;
                        return true;
                    }
                case 'v':
                case 'V':
                    {
                        state = DigitalState.CompareValid;
                        return true;
                    }
            }
            // ForceDown is also what '0' parses to, so callers must check the return value rather
            // than the state.
            state = DigitalState.ForceDown;
            return false;
        }

        /// <summary>
        /// Indexed as [state1, state2] by each state's byte value. It must stay 8 by 8, and every
        /// defined DigitalState must cast to a value from 0 to 7.
        /// </summary>
        private static readonly bool[,] s_driveStateOverridesState = new bool[,]
            {
                {true, false, false, true, false, true, false, true},
               {false, true, false, false, true, true, false, true},
               {false, false, true, false, false, true, true, false},
               {true, false, false, true, false, true, false, false},
               {false, true, false, false, true, true, false, false},
               {true, true, true, true, true, true, true, true},
               {false, false, true, false, false, true, true, false},
               {true, true, false, false, false, true, false, true}
            };
    }
}
