/*
 * Adds view state to the schedule document. A private part holds a zoom level and a vertical
 * offset percent, and the Schedule root document carries one instance of it. The private setters
 * store values without range checks or change notifications.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    using System.Xml.Serialization;

        public class ScheduleDocumentPrivate : DocumentPrivate
        {
            double zoomLevel;
            public double ZoomLevel
            {
                get { return zoomLevel; }
                set { zoomLevel = value; }
            }

            /// <summary>
            /// The name implies a percentage, but any double is accepted as is.
            /// </summary>
            double verticalOffsetPercent;
            public double VerticalOffsetPercent
            {
                get { return verticalOffsetPercent; }
                set { verticalOffsetPercent = value; }
            }
		}

    [XmlRoot("Schedule", Namespace = "urn:obratia.net:soa:core")]
	public class ScheduleDocument : DocumentBase
	{
		/// <summary>
		/// Returns an empty schedule whose private part has a zoom level and offset of zero.
		/// </summary>
		public static ScheduleDocument Test()
		{
			ScheduleDocument result = new ScheduleDocument();

			return result;
		}

        /// <summary>
        /// Created up front so a new document always has a private part. A loaded document without
        /// that element keeps this instance.
        /// </summary>
        ScheduleDocumentPrivate schedulePriv = new ScheduleDocumentPrivate();
        /// <summary>
        /// We only have a private property on a per Document basis. 
        /// </summary>
        public ScheduleDocumentPrivate SchedulePrivate
        {
            get { return schedulePriv; }
            set { schedulePriv = value; }
        }
    }
}
