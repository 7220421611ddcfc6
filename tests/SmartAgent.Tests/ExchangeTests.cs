/*
 * Drives the agent's Ews routes end to end against a mailbox kept in one XML file. The test writes
 * mailbox.xml, passes its folder as a file: server URL in every query, and then checks both the
 * JSON answers and what the routes wrote back into that same file. Calendars and categories are
 * read first. Two appointments are then created and one is partly updated. Last, an unknown id and
 * a missing server URL are checked to answer 500.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>The four Ews routes against the EWS stand-in, whose mailbox is the folder of a file: server URL.</summary>
    public class ExchangeTests
    {
        [Fact]
        public void AppointmentsAreCreatedUpdatedAndCalendarsAndCategoriesReadBack()
        {
            // Start() returns the process itself, so the using block disposes the agent however
            // the test ends.
            using (AgentProcess agent = new AgentProcess().Start())
            {
                string mailbox = Path.Combine(agent.Dir, "mailbox");
                Directory.CreateDirectory(mailbox);
                // The ferie folder names calendar as its parent. The CategoryList entry holds its
                // categories as XML text inside the element, not as child elements. The two
                // category assertions below expect calendars and categories in the order they
                // appear here.
                new XElement("mailbox",
                    new XElement("folder", new XAttribute("id", "calendar"), new XAttribute("name", "Calendario"), new XAttribute("parent", "")),
                    new XElement("folder", new XAttribute("id", "ferie"), new XAttribute("name", "Ferie"), new XAttribute("parent", "calendar")),
                    new XElement("userConfiguration", new XAttribute("name", "CategoryList"), new XAttribute("folder", "Calendar"),
                        "<categories><category name=\"Udienza\" color=\"7\"/><category name=\"Ferie\" color=\"2\"/></categories>"))
                    .Save(Path.Combine(mailbox, "mailbox.xml"));
                // All four routes take the same account parameters, so they are built once and put
                // at the head of each query.
                string account = "version=Exchange2010_SP2&server=file://" + mailbox + "/&username=u&password=p&domain=d";

                var calendars = JObject.Parse(agent.Get("/EwsGetCalendars?" + account).Item2)["calendars"];
                Assert.Equal(new[] { "calendar:Calendario", "ferie:Ferie" }, calendars.Select(c => c["id"] + ":" + c["name"]));
                var categories = JObject.Parse(agent.Get("/EwsGetCategories?" + account).Item2)["categories"];
                Assert.Equal(new[] { "Udienza:7", "Ferie:2" }, categories.Select(c => c["name"] + ":" + c["color"]));

                // %20 is the space between date and time. The JSON answer's UniqueId is the id
                // passed to EwsAppointmentUpdate later and looked up in the file.
                var first = agent.Get("/EwsAppointmentCreate?" + account + "&subject=Riunione&start=20261215%2009:00&end=20261215%2010:00&body=Ordine&location=Sala&categories=Udienza");
                Assert.Equal(200, first.Item1);
                string id = (string)JObject.Parse(first.Item2)["UniqueId"];
                // An all-day appointment in the ferie calendar. Its end is sent as midnight after
                // the start day, yet the stored end checked below is one day later still.
                var second = agent.Get("/EwsAppointmentCreate?" + account + "&subject=Ferie&start=20261220%2000:00&end=20261221%2000:00&allday=true&calendar=ferie");
                Assert.Equal(200, second.Item1);

                // Only the subject and start change: the start moves one day later at the same
                // hour, and %20 in the subject decodes to a space.
                Assert.Equal(200, agent.Get("/EwsAppointmentUpdate?" + account + "&id=" + id + "&subject=Riunione%20spostata&start=20261216%2009:00").Item1);
                // The update is checked in the file, not in the answer, so mailbox.xml is reloaded
                // only after the route has written it.
                XElement mailboxXml = XElement.Load(Path.Combine(mailbox, "mailbox.xml"));
                XElement updated = mailboxXml.Elements("appointment").Single(a => (string)a.Attribute("id") == id);
                Assert.Equal("Riunione spostata", (string)updated.Attribute("subject"));
                Assert.Equal(new DateTime(2026, 12, 16, 9, 0, 0), (DateTime)updated.Attribute("start"));
                // Only the subject and start were sent: body, location and categories stay.
                Assert.Equal("Ordine", (string)updated.Element("body"));
                Assert.Equal("Sala", (string)updated.Attribute("location"));
                Assert.Equal(new[] { "Udienza" }, updated.Elements("category").Select(c => c.Value));
                // The all-day appointment is found by subject because its id was not kept. Single
                // also fails if two appointments with that subject were written.
                XElement allDay = mailboxXml.Elements("appointment").Single(a => (string)a.Attribute("subject") == "Ferie");
                Assert.Equal("ferie", (string)allDay.Attribute("folder"));
                Assert.Equal(new DateTime(2026, 12, 22), (DateTime)allDay.Attribute("end"));

                // An id matching no appointment yields 500. A request without a server URL is
                // refused with the error text as a JSON string.
                Assert.Equal(500, agent.Get("/EwsAppointmentUpdate?" + account + "&id=nessuno&subject=x").Item1);
                Assert.Equal(Tuple.Create(500, "\"Parametro SERVERURL mancante\""), agent.Get("/EwsGetCalendars?version=Exchange2010"));
            }
        }
    }
}
