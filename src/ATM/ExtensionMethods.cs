/*
 * ToInt32 returns defaultValue for null or non-numeric text. CatchException forwards to
 * AtmForm.NewException when a handler is set.
 */
using System;
using System.Reflection;

namespace ATM
{
    public static class ExtensionMethods
    {
        public static int ToInt32(this string value, int defaultValue = 0)
        {
            return int.TryParse(value, out int result) ? result : defaultValue;
        }

        public static void CatchException(this Exception ex, MethodBase method, params object[] args)
        {
            AtmForm.NewException?.Invoke(ex, method, args);
        }
    }
}
