/*
 * Finds US month/day/year dates inside running text, with a four-digit year starting in 1 or 2,
 * and an optional lead-in that turns the date into a range and an optional trailing time. The
 * named groups StartMonth, StartDay, Month, Day, Year, Hour, Minute and Second carry the parts of
 * each match.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// In 11/30 - 12/5/2023 the groups are StartMonth 11, StartDay 30, Month 12, Day 5 and Year
    /// 2023. Because StartDay is declared twice, the day range 12/24-25/2023 also fills StartDay,
    /// here with 24.
    /// </summary>
    public class ContainsAmericanDateRegex : Regex
    {
        // The time is optional.
        // Seconds reuse whichever separator matched between hour and minute, so 10:15:30
        // matches, while 10:15-30 stops after the minute.
        public ContainsAmericanDateRegex()
            : base(@"(?<=\b)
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
(?=\b)",
                RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant)
        {
        }
    }
}
