using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARORIO.CPTypes.Scheduler
{
    /// <summary>
    /// The days of the week a scheduled task runs on, stored as their names separated by commas
    /// (e.g. "Monday,Thursday"). Text that names no day gives an empty selection.
    /// </summary>
    public class SelectedDaysInWeek
    {
        private readonly SortedSet<DayOfWeek> _days = new SortedSet<DayOfWeek>();

        public SelectedDaysInWeek(string days)
        {
            foreach (string name in (days ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DayOfWeek day;
                if (Enum.TryParse(name, true, out day) && Enum.IsDefined(typeof(DayOfWeek), day))
                {
                    _days.Add(day);
                }
            }
        }

        public override string ToString()
        {
            return string.Join(",", _days.Select(d => d.ToString()));
        }
    }
}
