using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace WelraLix.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// xunit runs the tests in an AppDomain whose base folder is the test output; Mono leaves off
        /// the trailing separator that the program's own base folder has and that its paths rely on.
        /// </summary>
        [ModuleInitializer]
        internal static void EndBaseDirectoryWithSeparator()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (baseDirectory.EndsWith("/"))
                return;
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            setup.ApplicationBase = baseDirectory + "/";
        }
    }
}
