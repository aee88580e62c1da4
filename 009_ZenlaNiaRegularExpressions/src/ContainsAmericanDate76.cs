using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    internal class ContainsAmericanDateRegexFactory76 : RegexRunnerFactory
    {
        /// <summary>
        /// Each call gives a new runner, so match state is never shared between matches.
        /// </summary>
        protected override RegexRunner CreateInstance() { return new ContainsAmericanDateRegexRunner76(); }
    }

    public class ContainsAmericanDateRegex : Regex
    {
        public ContainsAmericanDateRegex()
        {
            // The group names here must match capnames and capslist below. The time is optional.
            // Seconds reuse whichever separator matched between hour and minute, so 10:15:30
            // matches, while 10:15-30 stops after the minute.
            pattern = @"(?<=\b)
(?:(?#StartMonthGroup)
(?<StartMonth>1[0-2]|0?[1-9])
(?:(?#StartMonthSeparator)\.)?
(?:(?#StartDayGroup)/
(?<StartDay>1[0-9]|2[0-9]|3[0-1]|0?[1-9])
(?:(?#StartDaySeparator)\.)?)?
(?:(?#StartMonthConnector)\p{Zs}*[\p{Pd}/]\p{Zs}*)
)?
(?:(?#MonthGroup)
(?<Month>1[0-2]|0?[1-9])
(?:(?#MonthSeparatorGroup)\.?\p{Zs}*/\p{Zs}*))
(?:(?#StartDayGroup)
(?<StartDay>1[0-9]|2[0-9]|3[0-1]|0?[1-9])
(?:(?#StartDaySeparator)\.)?
(?:(?#StartDayConnector)\p{Zs}*\p{Pd}\p{Zs}*)
)?
(?:(?#DayGroup)
(?<Day>1[0-9]|2[0-9]|3[0-1]|0?[1-9])
(?:(?#DaySeparatorGroup)\.?\p{Zs}*/\p{Zs}*)
)
(?<Year>[1-2][0-9][0-9][0-9]) 
(?:(?#TimeGroup)
(?:(?#TimeSeparator)(?:\p{Zs}|\p{P}){1,3})  
(?<Hour>0?[0-9]|1[0-9]|2[0-4])  
(?<MinuteSeparator>\p{Pd}|:) 
(?<Minute>[0-5][0-9]) 
(?:(?#SecondGroup) 
(?:(?#SecondSeparator)\k<MinuteSeparator>) 
(?<Second>[0-5][0-9])|(?:\p{Zs}|$)))?
(?=\b)";
            roptions = RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant;
            factory = new ContainsAmericanDateRegexFactory76();
            capnames = new Hashtable();
            // The numbers are group slots. They follow the order of capslist and stay below
            // capsize, so all three must change together.
            capnames.Add("Month", 3);
            capnames.Add("0", 0);
            capnames.Add("Day", 4);
            capnames.Add("StartMonth", 1);
            capnames.Add("Hour", 6);
            capnames.Add("StartDay", 2);
            capnames.Add("Minute", 8);
            capnames.Add("Year", 5);
            capnames.Add("MinuteSeparator", 7);
            capnames.Add("Second", 9);
            capslist = new String[] {
                    "0",
                    "StartMonth",
                    "StartDay",
                    "Month",
                    "Day",
                    "Year",
                    "Hour",
                    "MinuteSeparator",
                    "Minute",
                    "Second"
                    };
            capsize = 10;
            InitializeReferences();
        }
    }
}
