/*
 * Time texts and conversions. getTimeString shows a duration in seconds with its largest units
 * ("1d 4h", "3m 20s"; natural: "1 day 4 hours"), getFullTimeString as a clock ("01:04:20",
 * with days in front when there are any). A duration below zero shows as zero.
 */
using System;
using System.Text;

public static class TimeUtils
{
	private const long SEC_PER_MIN = 60;
	private const long SEC_PER_HOUR = 3600;
	private const long SEC_PER_DAY = 86400;

	private static readonly long[] UNIT_SECONDS = { SEC_PER_DAY, SEC_PER_HOUR, SEC_PER_MIN, 1 };
	private static readonly string[] UNIT_SHORT = { "d", "h", "m", "s" };
	private static readonly string[] UNIT_NATURAL = { "day", "hour", "minute", "second" };

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double min2Sec(double min) {
		return min * SEC_PER_MIN;
	}

	public static double hour2Sec(double hour) {
		return hour * SEC_PER_HOUR;
	}

	public static double day2Sec(double day) {
		return day * SEC_PER_DAY;
	}

	public static DateTime ConvertFromUnixTimestamp(double timestamp) {
		return UNIX_EPOCH.AddSeconds(timestamp);
	}

	public static string getTimeString(double sec, bool natural, TIME_CALC_TYPE type) {
		return getTimeString(sec, natural, type == TIME_CALC_TYPE.TCT_MAX_UNIT ? 1 : 2);
	}

	// Shows at most maxUnits units, starting from the largest one that is not zero.
	public static string getTimeString(double sec, bool natural = false, int maxUnits = 2) {
		long total = sec > 0 ? (long)Math.Ceiling(sec - 0.0001) : 0;
		if (maxUnits < 1) {
			maxUnits = 1;
		}

		StringBuilder sb = new StringBuilder();
		int shown = 0;
		for (int i = 0; i < UNIT_SECONDS.Length && shown < maxUnits; i++) {
			long value = total / UNIT_SECONDS[i];
			total -= value * UNIT_SECONDS[i];
			if (value == 0) {
				// leading zero units are skipped; later zero units count as shown
				if (shown > 0) {
					shown++;
				}
				continue;
			}
			if (sb.Length > 0) {
				sb.Append(' ');
			}
			if (natural) {
				sb.Append(value).Append(' ').Append(UNIT_NATURAL[i]);
				if (value != 1) {
					sb.Append('s');
				}
			} else {
				sb.Append(value).Append(UNIT_SHORT[i]);
			}
			shown++;
		}

		if (sb.Length == 0) {
			return natural ? "0 seconds" : "0s";
		}
		return sb.ToString();
	}

	public static string getFullTimeString(double sec) {
		long total = sec > 0 ? (long)Math.Ceiling(sec - 0.0001) : 0;
		long days = total / SEC_PER_DAY;
		total -= days * SEC_PER_DAY;
		long hours = total / SEC_PER_HOUR;
		total -= hours * SEC_PER_HOUR;
		long minutes = total / SEC_PER_MIN;
		long seconds = total - minutes * SEC_PER_MIN;

		string clock = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
		return days > 0 ? days + "d " + clock : clock;
	}
}
