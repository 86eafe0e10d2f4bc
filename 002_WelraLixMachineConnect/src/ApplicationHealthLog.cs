/*
 * Holds counters for API access failures, startups and errors, with the UTC time the counting
 * began; nothing here changes them, so callers must update and reset them.
 */
namespace WelraLix.MachineConnect
{
   public class ApplicationHealthLog
        {
                    public int ApiAccessFailureCount {
                        get;
                        set;
                    }
                    public int StartupCount {
                        get;
                        set;
                    }
                public int ErrorCount {
                        get;
                        set;
                    }
                public System.DateTime CountStartUTC {
                        get;
                        set;
                    }
        }
}
