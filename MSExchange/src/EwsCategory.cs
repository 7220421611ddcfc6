/*
 * Pairs a category name with its color string, plus a response type whose public list carries
 * several categories.
 */
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace MSExchange
{
	public class EwsCategory
	{
		public string name { get; set; }
		public string color { get; set; }
		public EwsCategory(string name, string color)
		{
			this.name = name;
			this.color = color;
		}
	}
    public class EwsCategoryResponse
    {
        public List<EwsCategory> categories;
	}
}
