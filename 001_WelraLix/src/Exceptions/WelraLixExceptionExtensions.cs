using System;

namespace WelraLix.Exceptions
{
    public static class WelraLixExceptionExtensions
    {
        /// <summary>
        /// True for WelraLixException itself and for any type derived from it.
        /// </summary>
        public static bool IsWelraLixException(this Exception ex)
        {
            return ex.GetType() == typeof(WelraLixException) || ex.GetType().IsAssignableFrom(typeof(WelraLixException)) ||
                ex.GetType().IsSubclassOf(typeof(WelraLixException));
        }
    }
}
