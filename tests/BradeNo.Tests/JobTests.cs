using BradeNo.Models;
using SQLite;
using System.Linq;
using Xunit;

namespace BradeNo.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Used as the arguments of the "gps" command. Its latitude is the one later expected in
        /// ShelterLog.LogLat.
        /// </summary>
        const string TownHall = "35.4676 -97.5164 10";

        [Fact]
        public void NewUserSeesLoginRegisterAndTheConfiguredHelpLink()
        {
            using (var session = new Session())
            {
                string screen = session.Start();

                Assert.Contains("button: LOGIN", screen);
                Assert.Contains("button: REGISTER", screen);
                Assert.Contains("button: Need help? Tap here", screen);
            }
        }

        [Fact]
        public void RegisterOpensSignUpUrlAndResumeStaysOnLogin()
        {
            using (var session = new Session())
            {
                session.Start();
                // The browser opening shows up only as a "Browser:" line in Session.Output. Resume
                // then shows that returning to the app keeps the login screen.
                session.Phone.Do("tap REGISTER");
                string screen = session.Phone.Do("resume");

                Assert.Contains("Browser: https://bradeno.example/register", session.Output.ToString());
                Assert.Contains("button: LOGIN", screen);
            }
        }

        [Fact]
        public void HelpLinkOpensHelpUrl()
        {
            using (var session = new Session())
            {
                session.Start();
                session.Phone.Do("tap Need help? Tap here");

                Assert.Contains("Browser: https://bradeno.example/help", session.Output.ToString());
            }
        }

        [Fact]
        public void LoginRejectsUnknownCancelledOrFailedThenSavesKnownProfile()
        {
            using (var session = new Session())
            {
                session.Start();
                // Session.SignIn feeds the email plus a newline to console input, so the empty
                // string submits a blank line. Both entries must raise the alert, return to LOGIN
                // after Ok, and save no Profile row.
                foreach (var email in new[] { "nobody@example.com", "" })
                {
                    Assert.Contains("alert: Invalid Login", session.SignIn(email));
                    Assert.Contains("button: LOGIN", session.Phone.Do("tap Ok"));
                    Assert.Empty(session.Rows<Profile>());
                }

                // A sign-in that throws (here the database is locked by another connection)
                // leaves LOGIN usable.
                using (var locker = new SQLiteConnection(session.DbPath))
                {
                    // An exclusive transaction on a second connection to the same file makes the
                    // app's database work fail during sign-in. Disposing the locker ends the
                    // transaction before the next sign-in tries again.
                    locker.Execute("BEGIN EXCLUSIVE");
                    Assert.Contains("button: LOGIN", session.SignIn("ann@example.com"));
                }

                string screen = session.SignIn("ann@example.com");

                Assert.Contains("tabs: [Check In] | Profile", screen);
                Assert.Equal("Ann", session.Rows<Profile>().Single().FirstName);
                Assert.Equal(2, session.Rows<Shelter>().Count);
            }
        }

        [Fact]
        public void ReturningUserOpensMainPageAtOnce()
        {
            // SignedIn has already saved a profile, so calling Start again reopens the same
            // database and must skip the login screen.
            using (var session = SignedIn())
            {

                Assert.Contains("tabs: [Check In] | Profile", session.Start());
            }
        }

        [Fact]
        public void GroupWithNoShelterIsWarnedThenOpensMainPage()
        {
            using (var session = new Session())
            {
                session.Start();

                Assert.Contains("alert: Alert: You do not have a shelter setup.", session.SignIn("cal@example.com"));
                Assert.Contains("tabs: [Check In] | Profile", session.Phone.Do("tap Ok"));
            }
        }

        [Fact]
        public void ProfileShowsUserAndLogoutAsksThenRemovesProfile()
        {
            using (var session = SignedIn())
            {
                string screen = session.Phone.Do("tab Profile");
                // The embedded newlines pin the order of the profile fields as well as their
                // values.
                Assert.Contains("entry: Ann\nlabel: Last Name:\nentry: Lee\nlabel: Email:\nentry: ann@example.com", screen);
                Assert.Contains("label: v1.0.0.0", screen);

                session.Phone.Do("tap LOGOUT");
                // Cancel must keep the profile row. Only the Logout choice deletes it, and a
                // restart then lands on LOGIN again.
                Assert.Contains("button: LOGOUT", session.Phone.Do("tap Cancel"));
                Assert.Single(session.Rows<Profile>());

                session.Phone.Do("tap LOGOUT");
                Assert.Contains("button: LOGIN", session.Phone.Do("tap Logout"));
                Assert.Empty(session.Rows<Profile>());
                Assert.Contains("button: LOGIN", session.Start());
            }
        }

        [Fact]
        public void GpsFindsShelterOnlyWithin100Yards()
        {
            using (var session = SignedIn())
            {

                // 0.0024 degrees of latitude north of the town hall is about 267 m, roughly 290
                // yards, so no shelter is in range and CHECK IN stays disabled.
                string far = session.Phone.Do("gps 35.4700 -97.5164");
                Assert.Contains("button: CHECK IN (disabled)", far);
                Assert.Contains("label: Location: no shelter nearby", far);

                string near = session.Phone.Do("gps " + TownHall);
                // The trailing newline rules out "CHECK IN (disabled)" matching.
                Assert.Contains("button: CHECK IN\n", near);
                Assert.Contains("label: Location: Town Hall Basement", near);
            }
        }

        [Fact]
        public void CheckInSavesAndSyncsLogThenEnablesCheckOut()
        {
            using (var session = SignedIn())
            {
                CheckIn(session);
                Assert.Contains("button: CHECK OUT\n", session.Phone.Do("tap Ok"));

                var log = session.Rows<ShelterLog>().Single();
                // One tuple checks the status id, shelter id, latitude and synced flag together.
                // Synced is true because the server was reachable when the log was written.
                Assert.Equal((1, 1, 35.4676, true), (log.ShelterLogStatusId, log.ShelterId, log.LogLat, log.Synced));
            }
        }

        [Fact]
        public void CheckOutRecordsOnlyWhenConfirmed()
        {
            using (var session = SignedIn())
            {
                CheckIn(session);
                session.Phone.Do("tap Ok");

                session.Phone.Do("tap CHECK OUT");
                session.Phone.Do("tap No, don't check out");
                Assert.Single(session.Rows<ShelterLog>());

                session.Phone.Do("tap CHECK OUT");
                Assert.Contains("alert: Check Out Successful", session.Phone.Do("tap Yes, Check Out"));
                session.Phone.Do("tap Ok");
                // The check-in row stays in the table, so the query picks out the single status-2
                // row written by the confirmed check-out.
                var log = session.Rows<ShelterLog>().Single(l => l.ShelterLogStatusId == 2);
                Assert.True(log.Synced);
            }
        }

        [Fact]
        public void UnreachableServerKeepsSheltersAndLogsUntilResumeSyncsThem()
        {
            using (var session = SignedIn())
            {
                // The server URL lives in a static on AppConfig and is replaced with a loopback
                // address on port 9, so syncing fails. The shelters already saved at sign-in must
                // survive, and the log stays unsynced until the real URL is restored and resume
                // retries it.
                AppConfig.ServerApiUrl = "http://127.0.0.1:9/api/Mobile/";

                CheckIn(session);
                session.Phone.Do("tap Ok");
                session.Phone.Do("resume");
                Assert.Equal(2, session.Rows<Shelter>().Count);
                Assert.False(session.Rows<ShelterLog>().Single().Synced);

                AppConfig.ServerApiUrl = session.ApiUrl;
                session.Phone.Do("resume");
                Assert.True(session.Rows<ShelterLog>().Single().Synced);
            }
        }

        /// <summary>
        /// Returns a session that is already started and signed in, and the caller must dispose it.
        /// </summary>
        static Session SignedIn()
        {
            var session = new Session();
            session.Start();
            session.SignIn("ann@example.com");
            return session;
        }

        /// <summary>
        /// Moves the phone within range of the town hall and checks in. The caller still has to tap
        /// Ok to dismiss the success alert.
        /// </summary>
        static void CheckIn(Session session)
        {
            session.Phone.Do("gps " + TownHall);
            Assert.Contains("alert: Check In Successful", session.Phone.Do("tap CHECK IN"));
        }
    }
}
