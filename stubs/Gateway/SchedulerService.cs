// Stands in for the BLL mini gateway: its scheduler service, which keeps the weekly calendar and the holidays the app sends and answers its MQTT commands.
namespace Gateway
{
    /// <summary>
    /// The schedules on the gateway: /calendar.txt holds the weekly calendar and /holidays.txt the
    /// holidays, each as the whole string the app last sent ("!#calendar:&lt;D&gt;#&lt;token&gt;...#!|..." and
    /// "!#holidays:&lt;yyyyMMdd&gt;#&lt;token&gt;...#!|..."); /scheduler_state.txt holds "1" (running) or "0".
    /// Commands (the trailing "\n\r" the app appends is ignored) and answers:
    /// - a string starting "!#calendar:" / "!#holidays:": replaces the calendar / holidays; no answer.
    /// - "!#getlistc#!": answers the calendar, "!#calendar:7#!|" when there is none (the empty
    ///   calendar the app itself writes and reads back as empty).
    /// - "!#getlisth#!": answers the holidays, "!#holidays:#!|" when there are none.
    /// - "!#getstate": answers "1" when the scheduler runs, "0" when it is stopped.
    /// - "!#setstop0" runs it, "!#setstop1" stops it; no answer.
    /// Files removed over SSH (rm /calendar.txt) count as no calendar.
    /// </summary>
    public class SchedulerService
    {
        public const string CalendarFile = "/calendar.txt";
        public const string HolidaysFile = "/holidays.txt";
        const string StateFile = "/scheduler_state.txt";

        readonly GatewayFileSystem files;

        public SchedulerService(GatewayFileSystem files)
        {
            this.files = files;
        }

        public string Handle(string command)
        {
            if (command.StartsWith("!#getlistc"))
            {
                string calendar = files.ReadText(CalendarFile);
                return string.IsNullOrEmpty(calendar) ? "!#calendar:7#!|" : calendar;
            }
            if (command.StartsWith("!#getlisth"))
            {
                string holidays = files.ReadText(HolidaysFile);
                return string.IsNullOrEmpty(holidays) ? "!#holidays:#!|" : holidays;
            }
            if (command.StartsWith("!#getstate"))
            {
                return files.ReadText(StateFile)?.Trim() == "0" ? "0" : "1";
            }
            if (command.StartsWith("!#setstop0") || command.StartsWith("!#setstop1"))
            {
                files.WriteText(StateFile, command.StartsWith("!#setstop0") ? "1" : "0");
                Log.Write("SCHEDULER", command.StartsWith("!#setstop0") ? "running" : "stopped");
                return null;
            }
            if (command.StartsWith("!#calendar:"))
            {
                files.WriteText(CalendarFile, command);
                Log.Write("SCHEDULER", "calendar stored");
                return null;
            }
            if (command.StartsWith("!#holidays:"))
            {
                files.WriteText(HolidaysFile, command);
                Log.Write("SCHEDULER", "holidays stored");
                return null;
            }
            Log.Write("SCHEDULER", "unknown command " + command);
            return null;
        }
    }
}
