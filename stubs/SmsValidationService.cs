// Stand-in for the SMS provider that checks password-reset validation codes; that service
// can't be reached here. It accepts any non-empty code.
namespace Melverix.WeeklyReport3.Infrastructure
{
    internal static class SmsValidationService
    {
        public static bool CheckValidationCode(string cellphone, string validationCode)
        {
            return !string.IsNullOrEmpty(validationCode);
        }
    }
}
