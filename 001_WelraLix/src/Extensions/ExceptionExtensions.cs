/*
 * Follows an exception's InnerException chain recursively and returns the last exception in it, or
 * the exception itself when it has no inner one.
 */
using System;

namespace WelraLix.Extensions
{
    public static class ExceptionExtensions
    {
        public static Exception GetInnermost(this Exception outer)
        {
            return GetInnermostException(outer);
        }

        private static Exception GetInnermostException(Exception outer)
        {
            if (outer.InnerException != null)
                return GetInnermostException(outer.InnerException);
            else
                return outer;
        }
    }
}
