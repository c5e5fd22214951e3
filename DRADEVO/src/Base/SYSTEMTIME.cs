/*
 * A date and time held as eight ushort fields, with day of week placed between month and day.
 */
namespace DRADEVO.Base
{
	public struct SYSTEMTIME
	{
		public ushort wYear;
		public ushort wMonth;
		public ushort wDayOfWeek;
		public ushort wDay;
		public ushort wHour;
		public ushort wMinute;
		public ushort wSecond;
		public ushort wMilliseconds;
	}
}
