/*
 * Turns a nonzero status into the exception ExceptionBuilder makes for it; zero returns normally.
 */
namespace NationalInstruments.Internal
{
    internal sealed class NILMErrorChecker
    {
        private NILMErrorChecker()
        {
        }

        public static void CheckStatusAndThrow(int status)
        {
            if (status == 0)
                return;
            throw ExceptionBuilder.NILMError(status);
        }
    }
}
