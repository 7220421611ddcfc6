/*
 * Holds a calendar's id and display name, plus a response type whose public list carries several
 * calendars.
 */
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace MSExchange
{
	public class EwsCalendar
	{
		public string id { get; set; }
		public string name { get; set; }
		public EwsCalendar(string id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}
    public class EwsCalendarResponse
    {
        public List<EwsCalendar> calendars;
	}
}
