using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebApiViewModels.SbrViewModels
{
    /// <summary>
    /// The error items of a lodgement response, read with XmlSerializer. Element names follow the
    /// member names.
    /// </summary>
    public class Event
    {
        public List<EventItem> EventItems { get; set; }
    }

    public class EventItem
    {
        [XmlArrayItem("Location")]
        public List<EventItemLocation> Locations { get; set; }
    }

    public class EventItemLocation
    {
        public string LocationInstanceIdentifier { get; set; }
        public string LocationPathText { get; set; }
    }
}
