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
            return ex.GetType() == typeof(WelraLixException) || typeof(WelraLixException).IsAssignableFrom(ex.GetType()) ||
                ex.GetType().IsSubclassOf(typeof(WelraLixException));
        }
    }
}
