// Stand-in for Microsoft.AppCenter (Analytics, Crashes, Push), which no registry here serves:
// Start does nothing and the services are bare types.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}

namespace Microsoft.AppCenter.Push
{
    public class Push { }
}
